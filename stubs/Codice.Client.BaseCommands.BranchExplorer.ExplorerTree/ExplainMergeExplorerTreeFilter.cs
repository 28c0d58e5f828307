// Stand-in for ExplainMergeExplorerTreeFilter of the client core (Codice.Client.BaseCommands.BranchExplorer.ExplorerTree), which is not part of this project.
using System;
using System.Collections;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer.ExplorerTree
{
    public class ExplainMergeExplorerTreeFilter
    {
        public ExplainMergeExplorerTreeFilter(
            BrExTree brExTree,
            MergeType mergeType,
            Guid srcCsetGuid,
            Guid dstCsetGuid,
            Guid intervalCsetGuid,
            IList baseCsetsGuids)
        {
            BrExTree = brExTree;
            MergeType = mergeType;
            SrcCsetGuid = srcCsetGuid;
            DstCsetGuid = dstCsetGuid;
            IntervalCsetGuid = intervalCsetGuid;
            BaseCsetsGuids = baseCsetsGuids;
        }

        public readonly BrExTree BrExTree;
        public readonly MergeType MergeType;
        public readonly Guid SrcCsetGuid;
        public readonly Guid DstCsetGuid;
        public readonly Guid IntervalCsetGuid;
        public readonly IList BaseCsetsGuids;

        public void ApplyFilter()
        {
            throw new NotSupportedException("ApplyFilter is not stood in");
        }
    }
}
