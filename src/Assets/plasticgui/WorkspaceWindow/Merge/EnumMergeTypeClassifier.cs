/*
 * Sorts EnumMergeType values into categories that other code tests: cherry-pick, subtractive,
 * interval, merge-to and incoming. The sets overlap. Both subtractive types also count as
 * cherry-picks, and the interval subtractive type is cherry-pick, subtractive and interval at
 * once.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class MergeTypeClassifier
    {
        /// <summary>
        /// Subtractive and interval variants count as cherry-picks too, so callers cannot tell them
        /// apart with this test alone.
        /// </summary>
        internal static bool IsCherrypickMerge(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.BranchCherryPick ||
                mergeType == EnumMergeType.ChangesetCherryPick ||
                mergeType == EnumMergeType.ChangesetIntervalCherryPick ||
                mergeType == EnumMergeType.CherrypickSubtractiveMerge ||
                mergeType == EnumMergeType.IntervalCherrypickSubtractiveMerge;
        }

        internal static bool IsSubtractiveMerge(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.CherrypickSubtractiveMerge ||
            mergeType == EnumMergeType.IntervalCherrypickSubtractiveMerge;
        }

        internal static bool IsIntervalMerge(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.ChangesetIntervalCherryPick ||
                mergeType == EnumMergeType.IntervalCherrypickSubtractiveMerge;
        }

        /// <summary>
        /// Branch, label and changeset merge-to types; ApplyInMemoryForFindMerge skips local
        /// changes for these.
        /// </summary>
        public static bool IsMergeTo(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.BranchMergeTo ||
                mergeType == EnumMergeType.LabelMergeTo ||
                mergeType == EnumMergeType.ChangesetMergeTo;
        }

        public static bool IsIncomingMerge(EnumMergeType mergeType)
        {
            return mergeType == EnumMergeType.IncomingMerge;
        }
    }
}
