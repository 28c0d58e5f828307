// Stand-in for ChangesetExtendedInfo of the client core (Codice.CM.Common): a changeset with its branch name.
namespace Codice.CM.Common
{
    public class ChangesetExtendedInfo : ChangesetInfo
    {
        public string BranchName { get; set; }
    }
}
