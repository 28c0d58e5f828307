/*
 * Applies one difference at a time to a result tree, dispatching by difference type to add,
 * change, delete or move handlers that all work through one TreeOperations instance. Added and
 * changed declarations are cloned, and the indentation fix is made on the clone rather than on the
 * diff's own declaration. Each fix compares the declaration's context in one tree with the
 * matching node in the result tree, and skips the fix when any node it needs cannot be found. The
 * Ids of declarations modified on both sides are collected once at construction and passed to the
 * tree indentation fix for moves that change parent.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class OperationsApplier
    {
        public OperationsApplier(
            TreeNode srcTree,
            TreeNode resultTree,
            List<Conflict> modifiedModifiedConflicts)
        {
            mSrcTree = srcTree;
            mResultTree = resultTree;
            mModifiedDeclarationsInBothContributors =
                GetModifiedDeclarationsInBothContributors(modifiedModifiedConflicts);
            mTreeOperations = new TreeOperations();
        }

        /// <summary>
        /// A null diff is ignored and an unknown type throws NotImplementedException. tabSpaces is
        /// passed on to the indentation fixes; deletes do not use it.
        /// </summary>
        public void ApplyOperation(Difference diff, int tabSpaces)
        {
            if (diff == null)
                return;

            switch (diff.Type)
            {
                case DifferenceType.Added:
                    ApplyAdded(diff, tabSpaces);
                    break;
                case DifferenceType.Changed:
                    ApplyChanged(diff as DiffChanged, tabSpaces);
                    break;
                case DifferenceType.Deleted:
                    ApplyDeleted(diff);
                    break;
                case DifferenceType.Moved:
                    ApplyMoved(diff as DiffMoved, tabSpaces);
                    break;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Takes the destination side's declaration Id from each conflict. A null list throws at
        /// the foreach.
        /// </summary>
        List<long> GetModifiedDeclarationsInBothContributors(
            List<Conflict> modifiedModifiedConflicts)
        {
            List<long> result = new List<long>();
            foreach (Conflict conflict in modifiedModifiedConflicts)
                result.Add(conflict.DstDiff.Declaration.Id);
            return result;
        }

        void ApplyAdded(Difference added, int tabSpaces)
        {
            Declaration declaration = DeclarationCloner.Clone(added.Declaration);
            FixAddedDeclarationIndentationIfNeeded(
                mTreeOperations, mSrcTree, mResultTree,
                added.ParentId, declaration, tabSpaces);

            TreeNode addedNode = new TreeNode(declaration);
            // The new node goes under added.ParentId at added.Position in the result tree.
            mTreeOperations.AddNodeCompletingMissingPositionsIfNeeded(
                addedNode, added.ParentId, added.Position, mResultTree);
        }

        void ApplyDeleted(Difference deleted)
        {
            mTreeOperations.RemoveNode(
                deleted.Declaration.Id, deleted.ParentId, mResultTree);
        }

        void ApplyChanged(DiffChanged changed, int tabSpaces)
        {
            Declaration declarationToFix = DeclarationCloner.Clone(changed.Declaration);
            FixChangedDeclarationIndentationIfNeeded(
                mTreeOperations, mResultTree,
                changed.Declaration, declarationToFix,
                tabSpaces);

            // The node to replace is found through the base, pre-change declaration, and its
            // declaration is replaced with the reindented clone.
            mTreeOperations.ReplaceDeclaration(
                changed.BaseDeclaration, declarationToFix, mResultTree);
        }

        void ApplyMoved(DiffMoved moved, int tabSpaces)
        {
            // The indentation fix is made only when the move's flags include ParentChanged, and it
            // runs before the node is moved.
            if (MovedTypesOperator.ContainsAny(moved.MovedType, MovedType.ParentChanged))
            {
                FixMovedDeclarationIndentationIfNeeded(
                    mTreeOperations, mResultTree, moved,
                    mModifiedDeclarationsInBothContributors,
                    tabSpaces);
            }

            // The node is identified by its identifier together with the base Id and base parent,
            // and then placed under the new parent at the new position.
            mTreeOperations.MoveNodeCompletingMissingPositionsIfNeeded(
                moved.Declaration.Identifier,
                moved.ParentId,
                moved.Position,
                moved.BaseDeclaration.Id,
                moved.BaseParentId,
                moved.MovedType,
                mResultTree);
        }

        /// <summary>
        /// The parent is looked up by the same Id in the source tree and in the result tree, and
        /// both parent declarations are handed to the fixer. If either parent is missing, the
        /// declaration keeps its indentation.
        /// </summary>
        static void FixAddedDeclarationIndentationIfNeeded(
            TreeOperations treeOperations,
            TreeNode srcTree,
            TreeNode resultTree,
            long parentId,
            Declaration declarationToFix,
            int tabSpaces)
        {
            TreeNode srcParent = treeOperations.FindNode(srcTree, parentId);
            if (srcParent == null)
                return;

            TreeNode resultParent = treeOperations.FindNode(resultTree, parentId);
            if (resultParent == null)
                return;

            IndentationFixer.FixDeclarationIndentation(
                declarationToFix,
                srcParent.Declaration,
                resultParent.Declaration,
                tabSpaces);
        }

        /// <summary>
        /// The changed declaration is the reference, compared against the node that has the same Id
        /// in the result tree; if there is no such node, nothing is fixed.
        /// </summary>
        static void FixChangedDeclarationIndentationIfNeeded(
            TreeOperations treeOperations,
            TreeNode resultTree,
            Declaration changedDeclaration,
            Declaration declarationToFix,
            int tabSpaces)
        {
            TreeNode changedNode = treeOperations.FindNode(
                resultTree, changedDeclaration.Id);

            if (changedNode == null)
                return;

            IndentationFixer.FixDeclarationIndentation(
                declarationToFix, changedDeclaration,
                changedNode.Declaration, tabSpaces);
        }

        /// <summary>
        /// The moved node and its old and new parents are all looked up in the result tree. The fix
        /// applies to the node's whole subtree and receives the Ids of declarations modified on
        /// both sides.
        /// </summary>
        static void FixMovedDeclarationIndentationIfNeeded(
            TreeOperations treeOperations,
            TreeNode resultTree,
            DiffMoved moved,
            List<long> modifiedDeclarationsInBothContributors,
            int tabSpaces)
        {
            TreeNode resultSearchNode = treeOperations.FindNode(
                resultTree, moved.Declaration.Id);
            if (resultSearchNode == null)
                return;

            TreeNode oldParentNode = treeOperations.FindNode(
                resultTree, moved.BaseParentId);
            if (oldParentNode == null)
                return;

            TreeNode newParentNode = treeOperations.FindNode(
                resultTree, moved.ParentId);
            if (newParentNode == null)
                return;

            IndentationFixer.FixTreeIndentation(
                resultSearchNode,
                oldParentNode.Declaration,
                newParentNode.Declaration,
                modifiedDeclarationsInBothContributors,
                tabSpaces);
        }

        readonly TreeOperations mTreeOperations;
        readonly TreeNode mSrcTree;
        readonly TreeNode mResultTree;
        readonly List<long> mModifiedDeclarationsInBothContributors;
    }
}
