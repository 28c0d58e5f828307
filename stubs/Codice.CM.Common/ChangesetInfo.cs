// Stand-in for ChangesetInfo of the client core (Codice.CM.Common): a changeset of a repository.
namespace Codice.CM.Common
{
    public class ChangesetInfo : RepObjectInfo
    {
        public long ChangesetId { get; set; }

        public long BranchId { get; set; }

        public long ParentId;

    }
}
