// Stand-in for SelectorInformation of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public class SelectorInformation
    {
        public string RepSpec;

        public string GetPrefixedObjectSpec()
        {
            throw new NotSupportedException("GetPrefixedObjectSpec is not stood in");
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
