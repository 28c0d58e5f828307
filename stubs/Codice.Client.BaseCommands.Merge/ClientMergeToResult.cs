// Stand-in for ClientMergeToResult of the client core (Codice.Client.BaseCommands.Merge): the changeset a merge-to
// created, or the merges of Xlinked repositories it needs first (none here: the stand-in repositories have no Xlinks).
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public class ClientMergeToResult
    {
        public class MergeInfo
        {
            public BranchInfo DestinationBranchInfo;
            public MountPointWithPath Mount;
            public long SourceChangesetId;
        }

        public ChangesetInfo Changeset;
        public List<MergeInfo> NeededMerges = new List<MergeInfo>();
    }
}
