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
            // Only the changesets the merge involves stay relevant: source, destination, interval and bases.
            foreach (BrExChangeset changeset in BrExTree.GetChangesetsSortedByDate())
            {
                changeset.IsRelevant = changeset.Guid == SrcCsetGuid || changeset.Guid == DstCsetGuid ||
                    (IntervalCsetGuid != Guid.Empty && changeset.Guid == IntervalCsetGuid) ||
                    (BaseCsetsGuids != null && BaseCsetsGuids.Contains(changeset.Guid));
            }
        }
    }
}
