/*
 * Applies stored conflict resolutions to the source tree by overriding how a single conflict is
 * applied.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    // builds a modified src tree to be used for CalculateConflicts
    internal class MergeSrcTreeBuilder : MergeTreeBuilder
    {
        #region MergeTreeBuilder overrides

        override protected void ApplyConflict (TreeNode tree, Conflict conflict)
        {
            // Modified/modified conflicts leave the source tree alone. Other kinds, apart from
            // move-source/delete, undo the operation the conflict reports to undo, then apply its
            // replacement.
            if (conflict is ModifiedModifiedConflict)
                return;

            if (conflict is MoveSourceDeleteConflict)
            {
                DiscardMoveSourceDeleteConflict(tree, (MoveSourceDeleteConflict)conflict);
                return;
            }

            UndoOperation(tree, conflict.GetDiscardedOperationToUndo());
            ApplyOperation(tree, conflict.GetDiscardedOperationToApply());
        }

        private void DiscardMoveSourceDeleteConflict(TreeNode tree, MoveSourceDeleteConflict conflict)
        {
            // Only acts with a destination resolution. A move/delete deletes the moved item's
            // destination, then applies DstDiff. Otherwise a declaration the restorer knows as
            // deleted is re-added at its destination instead of undone and moved.
            if (!conflict.HasDestinationResolution())
                return;

            if (conflict.IsMoveDelete)
            {
                ApplyOperation(tree, BuildDeleteForMoveDst((DiffMoved)conflict.SrcDiff));
                ApplyOperation(tree, conflict.DstDiff);
                return;
            }

            DiffMoved dstDiff = (DiffMoved)conflict.DstDiff;

            if (mDeletedRestorer != null && mDeletedRestorer.IsPreviouslyDeletedItem(dstDiff.Declaration.Id))
            {
                ApplyOperation(tree, BuildAddedForMvDst(dstDiff));
                return;
            }

            UndoOperation(tree, conflict.GetDiscardedOperationToUndo());
            ApplyOperation(tree, dstDiff);
        }

        #endregion
    }
}
