// Stand-in for RevisionInfo of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public class RevisionInfo
    {
        public long Id;
        public SEID Owner;
        public DateTime LocalTimeStamp;

        public long ItemId;

        public long Changeset;

        public EnumRevisionType Type;

        public RepId RepId;

        public long ParentId;

        public bool CheckedOut;

        public long Size;

        public long BranchId;

        public DateTime UtcTimeStamp { get { return LocalTimeStamp.ToUniversalTime(); } }

        public string ChangesetToString()
        {
            return Changeset.ToString();
        }
    }
}
