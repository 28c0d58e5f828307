// Stand-in for SelectorInformation of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class SelectorInformation
    {
        public string RepSpec;

        public static readonly SelectorInformation Empty = new SelectorInformation();

        public bool IsBranch { get { return !string.IsNullOrEmpty(BranchName); } }
        public bool IsLabel { get { return !IsBranch && !string.IsNullOrEmpty(LabelName); } }
        public bool IsShelve { get { return !IsBranch && !IsLabel && ShelveNumber > 0; } }
        public bool IsChangeset { get { return !IsBranch && !IsLabel && !IsShelve && ChangesetNumber >= 0; } }

        public string GetObjectName()
        {
            if (IsBranch)
                return "Branch";
            if (IsLabel)
                return "Label";
            if (IsShelve)
                return "Shelve";
            return IsChangeset ? "Changeset" : string.Empty;
        }

        public string GetObjectSpec()
        {
            if (IsBranch)
                return BranchName;
            if (IsLabel)
                return LabelName;
            if (IsShelve)
                return ShelveNumber.ToString();
            return IsChangeset ? ChangesetNumber.ToString() : string.Empty;
        }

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
    }
}
