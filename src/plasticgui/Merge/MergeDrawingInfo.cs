/*
 * Bundles what a merge view draws for one calculation. It holds the conflict placements, the
 * unsolved conflicts' indexes, the virtual line mapping, the merge, in-line and splitter regions,
 * and the removed result lines. Only Mapping can be replaced after construction.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences.Graphic;

namespace MergetoolGui.Merge
{
    public class MergeDrawingInfo
    {
        public List<ConflictManagerInfo> Conflicts
        {
            get { return mConflicts; }
        }

        public List<int> UnSolvedConflictsIndexes
        {
            get { return mUnSolvedConflictsIndexes; }
        }

        public MergeVirtualLinesMapping Mapping
        {
            get { return mMapping; }
            // Mapping is the only member with a setter.
            set { mMapping = value; }
        }

        public MergeInsideLineRegions InsideLineRegions
        {
            get { return mInsideLineRegions; }
        }

        public MergeRegions MergeRegions
        {
            get { return mMergeRegions; }
        }

        public SplitterRegions SplitterRegions
        {
            get { return mSplitterRegions; }
        }

        public List<int> RemovedResultLines
        {
            get { return mRemovedResultLines; }
        }

        /// <summary>
        /// Stores the given references as they are, with no null checks, so lists changed by a
        /// caller are seen through these getters.
        /// </summary>
        public MergeDrawingInfo(
            List<ConflictManagerInfo> conflicts,
            List<int> unSolvedConflictsIndexes,
            MergeVirtualLinesMapping mapping,
            MergeRegions mergeRegions,
            MergeInsideLineRegions insideLineRegions,
            SplitterRegions splitterRegions,
            List<int> removedResultLines)
        {
            mConflicts = conflicts;
            mUnSolvedConflictsIndexes = unSolvedConflictsIndexes;

            mMapping = mapping;
            mMergeRegions = mergeRegions;
            mInsideLineRegions = insideLineRegions;
            mSplitterRegions = splitterRegions;

            mRemovedResultLines = removedResultLines;
        }

        MergeInsideLineRegions mInsideLineRegions;
        MergeRegions mMergeRegions;
        MergeVirtualLinesMapping mMapping;
        SplitterRegions mSplitterRegions;
        List<int> mRemovedResultLines;

        List<ConflictManagerInfo> mConflicts;
        List<int> mUnSolvedConflictsIndexes;
    }
}
