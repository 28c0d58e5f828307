/*
 * Fills the merge result's applied lists with the destination's added, modified, moved and deleted
 * differences, then removes any of them that already appear in conflict lists, discarded lists or
 * delete-delete warnings. It reads and writes the shared SemanticMergeResult collections in place,
 * so those collections must already be filled when CalculateOperationsApplied runs. The four
 * categories are worked out independently, in the order adds, modifies, moves, deletes.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    internal class OperationsAppliedFilter
    {
        internal OperationsAppliedFilter(SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        internal void CalculateOperationsApplied(DiffResult dstDiffs)
        {
            CalculateAddsApplied(dstDiffs);
            CalculateModifiesApplied(dstDiffs);
            CalculateMovesApplied(dstDiffs);
            CalculateDeletesApplied(dstDiffs);
        }

        void CalculateAddsApplied(DiffResult dstDiffs)
        {
            mMergeResult.AddDifferences(dstDiffs.Added, mMergeResult.AddsApplied);
            CleanDifferences(mMergeResult.AddsApplied, mMergeResult.EvilTwins);
            CleanDifferences(mMergeResult.AddsApplied, mMergeResult.MovedAdded);
            CleanDifferences(mMergeResult.AddsApplied, mMergeResult.DeletedAdded);
        }

        void CalculateMovesApplied(DiffResult dstDiffs)
        {
            // The moves list is cleaned against plain discarded moves as well as every
            // move-related conflict list.
            mMergeResult.AddDifferences(dstDiffs.Moved, mMergeResult.MovesApplied);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.DiscardedMoved);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.AddedMoved);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.DivergentMoved);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.MovedEvilTwins);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.CycleMoved);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.DeletedMoved);
            CleanDifferences(mMergeResult.MovesApplied, mMergeResult.DeletedMovedSource);
        }

        void CalculateDeletesApplied(DiffResult dstDiffs)
        {
            mMergeResult.AddDifferences(dstDiffs.Deleted, mMergeResult.DeletesApplied);
            CleanDifferences(mMergeResult.DeletesApplied, mMergeResult.AddedDeleted);
            CleanDifferences(mMergeResult.DeletesApplied, mMergeResult.ModifiedDeleted);
            CleanDifferences(mMergeResult.DeletesApplied, mMergeResult.MovedDeleted);
            CleanDifferences(mMergeResult.DeletesApplied, mMergeResult.MovedSourceDeleted);
            CleanDifferences(mMergeResult.DeletesApplied, mMergeResult.DeletedDeletedWarning);
        }

        void CalculateModifiesApplied(DiffResult dstDiffs)
        {
            mMergeResult.AddDifferences(dstDiffs.Modified, mMergeResult.ModifiesApplied);
            CleanDifferences(mMergeResult.ModifiesApplied, mMergeResult.ModifiedModified);
            CleanDifferences(mMergeResult.ModifiesApplied, mMergeResult.DeletedModified);
        }

        /// <summary>
        /// Only each conflict's DstDiff is removed, because the applied lists hold destination
        /// differences.
        /// </summary>
        void CleanDifferences(
            IList<Difference> diffs,
            IList<Conflict> conflictsList)
        {
            // No conflicts means nothing to remove.
            if (conflictsList.Count == 0)
                return;

            foreach (Conflict conflict in conflictsList)
                diffs.Remove(conflict.DstDiff);
        }

        /// <summary>
        /// Both deletions of each warning are removed, since either side may be in the list.
        /// </summary>
        void CleanDifferences(
            List<Difference> diffs,
            List<DeleteDeleteWarning> warningsToRemove)
        {
            foreach (DeleteDeleteWarning warning in warningsToRemove)
            {
                diffs.Remove(warning.SrcDelete);
                diffs.Remove(warning.DstDelete);
            }
        }

        /// <summary>
        /// Discarded lists may also hold source differences; removing one that is not in diffs
        /// leaves diffs as it was.
        /// </summary>
        void CleanDifferences(
            IList<Difference> diffs, IList<Difference> diffsToRemove)
        {
            if (diffsToRemove.Count == 0)
                return;
            foreach (Difference difference in diffsToRemove)
                diffs.Remove(difference);
        }

        SemanticMergeResult mMergeResult;
    }
}
