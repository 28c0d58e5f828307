/*
 * Maps the common MergeType to the client's EnumMergeType. Any value not listed, including ones
 * added later, falls back to ChangesetMerge.
 */
using Codice.CM.Common;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeTypeConverter
    {
        public static EnumMergeType TranslateMergeType(MergeType mergeType)
        {
            switch (mergeType)
            {
                case MergeType.Merge:
                    return EnumMergeType.ChangesetMerge;
                case MergeType.CherryPick:
                    return EnumMergeType.ChangesetCherryPick;
                case MergeType.IntervalCherryPick:
                    return EnumMergeType.ChangesetIntervalCherryPick;
                case MergeType.SubtractiveMerge:
                    return EnumMergeType.CherrypickSubtractiveMerge;
                case MergeType.IntervalCherryPickSubtractiveMerge:
                    return EnumMergeType.IntervalCherrypickSubtractiveMerge;
                default:
                    return EnumMergeType.ChangesetMerge;
            }
        }
    }
}
