// Stand-in for CmClientMergeNeededException of the client core: a check-in found newer changesets on the branch.
using System;

namespace Codice.CM.Common
{
    public class CmClientMergeNeededException : Exception
    {
        public class MountInfo
        {
            public bool IsWorkspaceRoot = true;
        }

        public readonly MountInfo Mount = new MountInfo();
        public readonly long SrcCset;

        public CmClientMergeNeededException(long srcCset)
            : base(string.Format("The changeset {0} is newer than the one loaded: a merge is needed.", srcCset))
        {
            SrcCset = srcCset;
        }
    }
}
