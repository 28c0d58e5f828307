// Stand-in for RevisionInfo of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public class RevisionInfo : RepObjectInfo
    {
        public long ItemId;

        public long Changeset;

        public long BranchId;

        public EnumRevisionType Type;

        public long ParentId;

        public bool CheckedOut;

        public string ChangesetToString()
        {
            return Changeset.ToString();
        }

        public long Size;
    }
}
