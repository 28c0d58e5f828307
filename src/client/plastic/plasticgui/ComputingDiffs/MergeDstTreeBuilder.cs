using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    /// <summary>
    /// Builds the merged destination tree. It also records the adds and moves that had to be
    /// applied as side effects, so callers can read them as dependencies.
    /// </summary>
    internal class MergeDstTreeBuilder : MergeTreeBuilder
    {
        internal MergeDstTreeBuilder()
        {
            mOperationsMerger = new OperationsMerger();
            mAddDependencies = new List<Difference>();
            mMoveDependencies = new List<Difference>();
        }

        /// <summary>
        /// The live list is returned and keeps growing as later conflicts are applied.
        /// </summary>
        internal List<Difference> GetAddDependencies()
        {
            return mAddDependencies;
        }

        internal List<Difference> GetMoveDependencies()
        {
            return mMoveDependencies;
        }

        internal void ApplyChanges(TreeNode dstTree, List<Difference> manualChanges)
        {
            if (manualChanges.Count == 0)
                return;

            foreach (Difference manualChange in manualChanges)
            {
                ApplyOperation(dstTree, manualChange);
            }
        }

        protected override void ApplyConflict(TreeNode tree, Conflict conflict)
        {
            // A move whose source item was deleted and whose delete was already applied is
            // resolved by re-adding the item at the move's destination. This check runs before the
            // generic undo and apply path.
            if (NeedMoveAPreviouslyDeletedItem(conflict))
            {
                MoveAPreviouslyDeletedItem(tree, conflict);
                return;
            }

            // When both conflict operations merge into a single one, that operation replaces the
            // undo followed by the apply.
            if (TryUnifiedOperation(tree, conflict))
                return;

            // The undo runs first so that the applied operation acts on a tree without the losing
            // change.
            UndoOperation(tree, conflict.GetOperationToUndo());

            ApplyOperation(tree, conflict.GetOperationToApply());
        }

        protected override void ProcessMissingNodesAdded(
            IList<Difference> adds)
        {
            if (adds == null || adds.Count == 0)
                return;

            // Kept before base processing so GetMoveSrcNodeToUndo can replay these adds when a
            // moved node is not yet in the result tree.
            mAddDependencies.AddRange(adds);

            base.ProcessMissingNodesAdded(adds);
        }

        protected override void DoUndoMoveInsideAdd(
            TreeNode result,
            DiffMoved mv,
            TreeNode parent)
        {
            base.DoUndoMoveInsideAdd(
                result,
                mv,
                parent);

            // The undone move is recorded as a dependency with the same base and target data as
            // the original move.
            DiffMoved difference = DiffResult.CreateDiffMoved(
                mv.MovedType,
                mv.BaseDeclaration,
                mv.BaseParentId,
                mv.BasePosition,
                mv.Declaration,
                mv.ParentId,
                mv.Position);

            mMoveDependencies.Add(difference);
        }

        protected override TreeNode GetMoveSrcNodeToUndo(TreeNode result, long nodeId)
        {
            TreeNode srcNode = base.GetMoveSrcNodeToUndo(result, nodeId);

            if (srcNode != null)
                return srcNode;

            // When a moved operation needs to undo the move for its dst, but the item was not added in the merged
            // tree yet (or the add has failed), the merged tree may not contain the added item. In this case,
            // we need to apply the add to the result tree so we can find the src node.
            foreach(Difference diff in mAddDependencies)
            {
                // Every recorded add is replayed, not only the one for nodeId. The node can still
                // be missing afterwards, in which case null is returned.
                ApplyOperation(result, diff);
            }

            return mTreeOperations.FindNode(result, nodeId);
        }

        bool NeedMoveAPreviouslyDeletedItem(Conflict conflict)
        {
            if (mDeletedRestorer == null)
                return false;

            // When having a destination resolution it would be necessary to undo the destination
            // operation which is something we could not know if we restored a previously deleted item
            // so we need to leave it as a conflict
            if (conflict.HasDestinationResolution())
                return false;

            // Only a move against a delete qualifies, and only when the moved item's delete was
            // applied earlier.
            if (!(conflict is MoveSourceDeleteConflict))
                return false;

            MoveSourceDeleteConflict moveSourceDeleteConflict = (MoveSourceDeleteConflict)conflict;
            if (!moveSourceDeleteConflict.IsMoveDelete)
                return false;

            return mDeletedRestorer.IsPreviouslyDeletedItem(moveSourceDeleteConflict.SrcDiff.Declaration.Id);
        }

        void MoveAPreviouslyDeletedItem(TreeNode tree, Conflict conflict)
        {
            DiffMoved move = (DiffMoved)conflict.SrcDiff;
            
            ApplyOperation(tree, BuildAddedForMvDst(move));
        }

        bool TryUnifiedOperation(TreeNode tree, Conflict conflict)
        {
            Difference unifiedOperation = mOperationsMerger.MergeConflictOperations(conflict);
            if (unifiedOperation == null)
                return false;

            ApplyOperation(tree, unifiedOperation);
            return true;
        }

        OperationsMerger mOperationsMerger;
        List<Difference> mAddDependencies;
        List<Difference> mMoveDependencies;
    }
}
