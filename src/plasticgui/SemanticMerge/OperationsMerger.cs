/*
 * Combines a conflict's operation to undo with its operation to apply into one difference, chosen
 * by the pair of difference types. Returns null when the conflict lacks either operation, when no
 * rule exists for the pair of types, or when the two operations do not refer to the same
 * declaration Id. Two moves combine their flags. A delete applied over a move or a change becomes
 * a delete at the undone operation's location. A move or change applied over a delete becomes an
 * add, unless the declaration is a container. Two changes become one change from the undone
 * declaration to the applied one.
 */
namespace Codice.CM.SemanticMerge
{
    public class OperationsMerger
    {
        public Difference MergeConflictOperations(Conflict conflict)
        {
            if (!conflict.HasOperationToApply() || !conflict.HasOperationToUndo())
            {
                return null;
            }

            Difference opToUndo = conflict.GetOperationToUndo();
            Difference opToApply = conflict.GetOperationToApply();

            return MergeOperations(opToUndo, opToApply);
        }

        Difference MergeOperations(Difference opToUndo, Difference opToApply)
        {
            // The pairs are checked in this order; any other pair, such as one involving Added,
            // falls through to null.
            if (IsMoved(opToUndo) && IsMoved(opToApply))
            {
                return MergeMoveOperations(opToUndo as DiffMoved, opToApply as DiffMoved);
            }
            else if (IsDeleted(opToApply) && IsMoved(opToUndo))
            {
                return MergeDeleteMoveOperations(opToUndo as DiffMoved, opToApply);
            }
            else if (IsDeleted(opToApply) && IsChanged(opToUndo))
            {
                return MergeDeleteChangeOperations(opToUndo as DiffChanged, opToApply);
            }
            else if (IsMoved(opToApply) && IsDeleted(opToUndo))
            {
                return MergeMoveDeleteOperations(opToUndo, opToApply as DiffMoved);
            }
            else if (IsChanged(opToApply) && IsDeleted(opToUndo))
            {
                return MergeChangeDeleteOperations(opToUndo, opToApply as DiffChanged);
            }
            else if (IsChanged(opToApply) && IsChanged(opToUndo))
            {
                return MergeChangeOperations(opToUndo as DiffChanged, opToApply as DiffChanged);
            }

            return null;
        }

        /// <summary>
        /// Flags are ORed together; for example, undoing Renamed while applying ParentChanged gives
        /// a move that carries both. The undone side's declaration, parent and position become the
        /// base, so the result leads from the undone state to the applied state.
        /// </summary>
        Difference MergeMoveOperations(DiffMoved moveToUndo, DiffMoved moveToApply)
        {
            if (moveToUndo.BaseDeclaration.Id !=
                moveToApply.BaseDeclaration.Id)
                return null;

            MovedType mergedMovedType = moveToUndo.MovedType;
            mergedMovedType |= moveToApply.MovedType;

            return DiffResult.CreateDiffMoved(
                mergedMovedType, moveToApply.Declaration, moveToApply.ParentId, moveToApply.Position,
                moveToUndo.Declaration, moveToUndo.ParentId, moveToUndo.Position);
        }

        /// <summary>
        /// The move's base Id is compared with the deleted declaration's Id, and the delete targets
        /// the place where the undone move put the declaration.
        /// </summary>
        Difference MergeDeleteMoveOperations(DiffMoved moveToUndo, Difference delToApply)
        {
            if (moveToUndo.BaseDeclaration.Id !=
                delToApply.Declaration.Id)
                return null;

            return DiffResult.CreateDiffDeleted(
                moveToUndo.Declaration, moveToUndo.ParentId, moveToUndo.Position);
        }

        /// <summary>
        /// A container declaration gives null instead of being re-added.
        /// </summary>
        Difference MergeMoveDeleteOperations(Difference delToUndo, DiffMoved moveToApply)
        {
            if (delToUndo.Declaration.Id !=
                moveToApply.Declaration.Id)
                return null;

            if (Codice.Tree.ContainerDeclaration.IsContainer(moveToApply.Declaration))
                return null;

            return DiffResult.CreateDiffAdded(
                moveToApply.Declaration, moveToApply.ParentId, moveToApply.Position);
        }

        /// <summary>
        /// The delete targets the location and declaration of the undone change.
        /// </summary>
        Difference MergeDeleteChangeOperations(DiffChanged changeToUndo, Difference delToApply)
        {
            if (changeToUndo.Declaration.Id !=
                delToApply.Declaration.Id)
                return null;

            return DiffResult.CreateDiffDeleted(
                changeToUndo.Declaration, changeToUndo.ParentId, changeToUndo.Position);
        }

        Difference MergeChangeDeleteOperations(Difference delToUndo, DiffChanged changeToApply)
        {
            if (delToUndo.Declaration.Id !=
                changeToApply.Declaration.Id)
                return null;

            if (Codice.Tree.ContainerDeclaration.IsContainer(changeToApply.Declaration))
                return null;

            return DiffResult.CreateDiffAdded(
                changeToApply.Declaration, changeToApply.ParentId, changeToApply.Position);
        }

        /// <summary>
        /// Unlike the other merges, this one makes no Id check; the result changes the undone
        /// declaration into the applied one.
        /// </summary>
        Difference MergeChangeOperations(DiffChanged changeToUndo, DiffChanged changeToApply)
        {
            return DiffResult.CreateDiffChanged(
                changeToApply.Declaration, changeToApply.ParentId, changeToApply.Position,
                changeToUndo.Declaration);
        }

        bool IsMoved(Difference diff)
        {
            return diff.Type == DifferenceType.Moved;
        }

        bool IsDeleted(Difference diff)
        {
            return diff.Type == DifferenceType.Deleted;
        }

        bool IsChanged(Difference diff)
        {
            return diff.Type == DifferenceType.Changed;
        }
    }
}
