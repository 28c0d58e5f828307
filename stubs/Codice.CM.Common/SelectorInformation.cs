// Stand-in for SelectorInformation of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class SelectorInformation
    {
        public string RepSpec;

        public string GetPrefixedObjectSpec()
        {
            if (!string.IsNullOrEmpty(BranchName))
                return "br:" + BranchName;

            if (!string.IsNullOrEmpty(LabelName))
                return "lb:" + LabelName;

            if (ShelveNumber != -1)
                return "sh:" + ShelveNumber;

            return "cs:" + ChangesetNumber;
            if (!string.IsNullOrEmpty(LabelName))
                return "lb:" + LabelName;
            if (ShelveNumber > 0)
                return "sh:" + ShelveNumber;
            if (ChangesetNumber >= 0 && string.IsNullOrEmpty(BranchName))
                return "cs:" + ChangesetNumber;
            return "br:" + BranchName;
        }

        public string BranchName;

        public string LabelName;

        public long ChangesetNumber;

        public long ShelveNumber;

        public bool IsChangeset
        {
            get
            {
                return string.IsNullOrEmpty(BranchName) && string.IsNullOrEmpty(LabelName) &&
                    ShelveNumber <= 0;
            }
        }
    }
}
