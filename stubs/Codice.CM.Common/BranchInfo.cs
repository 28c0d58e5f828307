// Stand-in for BranchInfo of the client core (Codice.CM.Common): a branch of a repository.
namespace Codice.CM.Common
{
    public class BranchInfo : RepObjectInfo
    {
        public string BranchName { get { return Name; } set { Name = value; } }

        public long BranchId { get { return Id; } }

        public long ParentBranchId { get; set; }

        public string Name;

        public long Changeset;

        public RepId RepId;
    }
}
