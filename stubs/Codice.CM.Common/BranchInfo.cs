// Stand-in for BranchInfo of the client core (Codice.CM.Common): a branch of a repository.
namespace Codice.CM.Common
{
    public class BranchInfo : RepObjectInfo
    {
        public BranchInfo()
        {
        }

        public BranchInfo(string name)
        {
            Name = name;
        }

        public string BranchName { get { return Name; } set { Name = value; } }

        public long BranchId { get { return Id; } }

        public long ParentBranchId { get; set; }
        public long ParentBranch { get { return ParentBranchId; } set { ParentBranchId = value; } }


        public string Name;

        public long UtcTicks { get { return UtcTimeStamp.Ticks; } }

        public long Changeset;

        public string GetShortBranchName()
        {
            return Name.Substring(Name.LastIndexOf('/') + 1);
        }
    }
}
