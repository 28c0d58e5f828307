/*
 * Edits a merge result tree by applying or undoing added, changed, deleted and moved differences,
 * with each solved conflict handed to a subclass's ApplyConflict, which calls ApplyOperation and
 * UndoOperation. Every edit goes through mTreeOperations and is mirrored in mTreeNodeFinder, an id
 * index built on first use and then updated step by step, so the two must change together. The
 * Enable methods switch on optional helpers: one recreates missing parent chains, one finds moves
 * under an added container being undone, and one lets a re-added node bring back its deleted
 * subtree.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal abstract class MergeTreeBuilder
    {
        protected abstract void ApplyConflict(TreeNode tree, Conflict conflict);

        internal MergeTreeBuilder()
        {
            mTreeOperations = new TreeOperations();
        }

        /// <summary>
        /// A null or empty list does nothing. An exception from any conflict is rethrown wrapped
        /// with that conflict, which also skips the conflicts after it.
        /// </summary>
        internal void ApplyConflicts(
            TreeNode tree,
            IList<Conflict> solvedConflicts)
        {
            if (solvedConflicts == null || solvedConflicts.Count == 0)
                return;

            // The index is created from the tree as it stands before any conflict, unless it
            // already exists.
            InitializeTreeNodeFinder(tree);

            foreach (Conflict conflict in solvedConflicts)
            {
                try
                {
                    ApplyConflict(tree, conflict);
                }
                catch (Exception ex)
                {
                    throw new SmConflictCannotBeResolvedException(ex, conflict);
                }
            }
        }

        internal void EnableMissingNodeRestorer(TreeNode baseTree, TreeNode srcTree)
        {
            mMissingNodeRestorer = new MissingNodeRestorer(
                baseTree, srcTree);
        }

        internal void EnableMovedNodeFinder(
            TreeNode baseTree,
            ManualMatches manualMatches,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mMovedNodesFinder = new MovedNodeFinder(
                baseTree, manualMatches, textSettings, formatter);

            mTreeOperations.SetTree(baseTree);
        }

        internal void EnableDeletedRestorer(TreeNode tree)
        {
            mDeletedRestorer = new DeletedTreeRestorer(tree);
        }

        internal TreeNode BuildTreeToChange(TreeNode tree)
        {
            return TreeOperations.Clone(tree);
        }

        /// <summary>
        /// A null difference is ignored, and Changed and Moved are cast with as before being
        /// handled. Any other type throws NotImplementedException.
        /// </summary>
        protected void ApplyOperation(TreeNode result, Difference diff)
        {
            if (diff == null)
                return;

            switch (diff.Type)
            {
                case DifferenceType.Added:
                    ApplyAdded(result, diff);
                    break;

                case DifferenceType.Changed:
                    ApplyChanged(result, diff as DiffChanged);
                    break;

                case DifferenceType.Deleted:
                    ApplyDeleted(result, diff);
                    break;

                case DifferenceType.Moved:
                    ApplyMoved(result, diff as DiffMoved);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        protected void UndoOperation(TreeNode result, Difference diff)
        {
            if (diff == null)
                return;

            switch (diff.Type)
            {
                case DifferenceType.Added:
                    UndoAdded(result, diff);
                    break;

                case DifferenceType.Changed:
                    UndoChanged(result, diff as DiffChanged);
                    break;

                case DifferenceType.Deleted:
                    UndoDeleted(result, diff);
                    break;

                case DifferenceType.Moved:
                    UndoMoved(result, diff as DiffMoved);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Registers each node the restorer added in the index, under the parent and position it
        /// was reported with.
        /// </summary>
        protected virtual void ProcessMissingNodesAdded(IList<Difference> adds)
        {
            if (adds == null)
                return;

            foreach (Difference add in adds)
            {
                mTreeNodeFinder.AddDeclaration(
                    add.Declaration.Id, add.ParentId, add.Position);
            }
        }

        /// <summary>
        /// Moves a node that had been moved into a container back to its base parent and base
        /// position. Its index entry then moves from (ParentId, Position) to (BaseParentId,
        /// BasePosition).
        /// </summary>
        protected virtual void DoUndoMoveInsideAdd(
            TreeNode result,
            DiffMoved moved,
            TreeNode parent)
        {
            TreeNode newTree = new TreeNode(moved.Declaration);

            mTreeOperations.MoveNode(
                newTree.Declaration.Identifier,
                parent,
                moved.BasePosition,
                moved.Declaration.Id,
                moved.ParentId,
                moved.MovedType,
                result);

            mTreeNodeFinder.MoveDeclaration(
                moved.Declaration.Id, moved.ParentId, moved.Position,
                moved.BaseParentId, moved.BasePosition);
        }

        /// <summary>
        /// Recasts a move as a deletion at its destination parent and position, and the next method
        /// recasts it as an addition there.
        /// </summary>
        protected Difference BuildDeleteForMoveDst(DiffMoved mv)
        {
            return new Difference(
                mv.Declaration,
                mv.ParentId,
                mv.Position,
                DifferenceType.Deleted);
        }

        protected Difference BuildAddedForMvDst(DiffMoved mv)
        {
            return new Difference(
                mv.Declaration,
                mv.ParentId,
                mv.Position,
                DifferenceType.Added);
        }

        /// <summary>
        /// An id already in the index throws, so one declaration cannot be added twice. The parent
        /// is found by ParentId and is restored from the source tree when it is missing, and the
        /// node itself may be a previously deleted subtree.
        /// </summary>
        private void ApplyAdded(TreeNode result, Difference added)
        {
            if (mTreeNodeFinder.ContainsNode(added.Declaration.Id))
                throw new Exception("NODE_ALREADY_LOADED_ON_TREE");

            TreeNode treeNode = GetTreeNodeToAdd(added);

            mTreeOperations.AddNode(
                treeNode,
                GetNodeToApply(result, added),
                added.Position);

            mTreeNodeFinder.AddDeclaration(
                treeNode.Declaration.Id, added.ParentId, added.Position);
        }

        private void ApplyDeleted(TreeNode result, Difference deleted)
        {
            // When the target is already gone from the tree, the deletion does nothing.
            TreeNode nodeToApply = GetNodeToApply(result, deleted);

            if (nodeToApply == null)
            {
                return;
            }

            // Recording the deletion lets a later add of the same id reuse the removed subtree
            // through GetTreeNodeToAdd.
            if (mDeletedRestorer != null)
                mDeletedRestorer.AddAppliedDeletedItem(deleted.Declaration.Id);

            // Cached moves under the node are pruned before the node is removed, while the index
            // can still tell which ids lie below it.
            InvalidateMovedNodeFinderUnderNode(
                result, deleted.Declaration.Id);

            mTreeOperations.RemoveNode(
                deleted.Declaration.Id,
                deleted.ParentId,
                result);

            mTreeNodeFinder.RemoveDeclaration(
                deleted.Declaration.Id,
                ContainerDeclaration.IsContainer(deleted.Declaration));
        }

        private void ApplyChanged(TreeNode result, DiffChanged changed)
        {
            mTreeOperations.ReplaceDeclaration(
                changed.BaseDeclaration, changed.Declaration, result);
        }

        /// <summary>
        /// The destination parent is resolved by ParentId and restored from the source tree if
        /// needed. The old parent is looked up by the base id in the current result, and the index
        /// then moves from the base location to the new one.
        /// </summary>
        private void ApplyMoved(TreeNode result, DiffMoved moved)
        {
            TreeNode newTree = new TreeNode(moved.Declaration);

            TreeNode parent = GetNodeToApply(result, moved);

            TreeNode oldParent = TreeNodeFinder.FindParent(
                moved.BaseDeclaration.Id, result);

            // The check reads the index, which at this point still describes the tree before this
            // move.
            CheckMoveInsideItself(moved);

            InvalidateMovedNodeFinder();

            mTreeOperations.MoveNode(
                newTree.Declaration.Identifier,
                parent,
                moved.Position,
                moved.BaseDeclaration.Id,
                oldParent.Declaration.Id,
                moved.MovedType,
                result);

            mTreeNodeFinder.MoveDeclaration(
                moved.Declaration.Id, moved.BaseParentId,
                moved.BasePosition, moved.ParentId, moved.Position);
        }

        /// <summary>
        /// Any nodes moved into an added container are sent back first, so removing the container
        /// does not take them with it.
        /// </summary>
        private void UndoAdded(TreeNode result, Difference added)
        {
            UndoMovesInsideAdd(result, added);

            mTreeOperations.RemoveNode(
                added.Declaration.Id,
                added.ParentId,
                result);

            mTreeNodeFinder.RemoveDeclaration(
                added.Declaration.Id,
                ContainerDeclaration.IsContainer(added.Declaration));
        }

        /// <summary>
        /// Only containers can hold moved nodes, and undoing these moves needs the moved-node
        /// finder to be enabled.
        /// </summary>
        void UndoMovesInsideAdd(TreeNode result, Difference added)
        {
            if (!ContainerDeclaration.IsContainer(added.Declaration))
                return;

            if (!IsMovedNodeFinderEnabled())
                return;

            InitializeTreeNodeFinder(result);

            List<DiffMoved> movedInside = mMovedNodesFinder
                .GetMovedNodesUnderNode(result, added.Declaration.Id, mTreeNodeFinder);

            UndoMovesInsideAdd(result, movedInside);
        }

        /// <summary>
        /// Each moved node goes back under its base parent, which is restored from the base tree if
        /// the result lacks it. The move cache is cleared afterwards because these moves changed
        /// the tree.
        /// </summary>
        void UndoMovesInsideAdd(TreeNode result, List<DiffMoved> movedInside)
        {
            if (movedInside == null || movedInside.Count == 0)
                return;

            InitializeTreeNodeFinder(result);

            foreach (DiffMoved moved in movedInside)
            {
                TreeNode parent = GetMoveSrcNodeToUndo(result, moved.BaseParentId);
                DoUndoMoveInsideAdd(result, moved, parent);
            }

            InvalidateMovedNodeFinder();
        }

        /// <summary>
        /// The base declaration takes the current id before it is put back, so the node keeps the
        /// id the index uses. This writes to the difference's BaseDeclaration.
        /// </summary>
        private void UndoChanged(TreeNode result, DiffChanged changed)
        {
            changed.BaseDeclaration.Id = changed.Declaration.Id;
            TreeNode treeNode = new TreeNode(changed.BaseDeclaration);

            mTreeOperations.ReplaceNode(
                treeNode,
                changed.ParentId,
                changed.Position,
                changed.Declaration.Id,
                result);
        }

        /// <summary>
        /// Reverses a move by sending the node back to its base parent and base position, restoring
        /// that parent from the base tree when it is missing. The index entry moves from (ParentId,
        /// Position) to (BaseParentId, BasePosition).
        /// </summary>
        private void UndoMoved(TreeNode result, DiffMoved moved)
        {
            TreeNode newTree = new TreeNode(moved.BaseDeclaration);

            TreeNode parent = GetMoveSrcNodeToUndo(result, moved.BaseParentId);

            CheckMoveInsideItself(moved);

            InvalidateMovedNodeFinder();

            mTreeOperations.MoveNode(
                newTree.Declaration.Identifier,
                parent,
                moved.BasePosition,
                moved.Declaration.Id,
                moved.ParentId,
                moved.MovedType,
                result);

            mTreeNodeFinder.MoveDeclaration(
                moved.Declaration.Id, moved.ParentId,
                moved.Position, moved.BaseParentId, moved.BasePosition);
        }

        private void UndoDeleted(TreeNode result, Difference deleted)
        {
            mTreeOperations.AddNode(
                GetNodeToRestore(deleted.Declaration.Id, result),
                mTreeOperations.FindNode(result, deleted.ParentId),
                deleted.Position);

            // A restored container brings its descendants back as well, so the whole index is
            // invalidated instead of being extended by one id, while a leaf is registered
            // directly.
            if (ContainerDeclaration.IsContainer(deleted.Declaration))
            {
                mTreeNodeFinder.Invalidate();
            }
            else
            {
                mTreeNodeFinder.AddDeclaration(
                    deleted.Declaration.Id, deleted.ParentId, deleted.Position);
            }
        }

        /// <summary>
        /// Only parent-changing moves of containers are checked. Example: moving class C into
        /// namespace N, where N itself lies inside C, throws because the index shows N under C.
        /// </summary>
        void CheckMoveInsideItself(DiffMoved moved)
        {
            if (moved.MovedType != MovedType.ParentChanged)
                return;

            if (!(moved.Declaration is ContainerDeclaration))
                return;

            if (!mTreeNodeFinder.IsNodeUnderFolder(moved.ParentId, moved.Declaration.Id))
                return;

            throw new Exception("NODE_CANNOT_BE_MOVED_INSIDE_ITSELF");
        }

        /// <summary>
        /// For Deleted the node or null is returned, and for Changed a missing node throws. For
        /// Added and Moved the id is the target parent. When it is missing, the chain is restored
        /// from the source tree and the lookup is repeated, which can still give null if no
        /// restorer is enabled.
        /// </summary>
        TreeNode GetNodeToApply(TreeNode result, Difference diff)
        {
            long diffId = GetDifferenceId(diff);

            TreeNode treeNode = mTreeOperations.FindNode(result, diffId);

            if (diff.Type == DifferenceType.Deleted)
                return treeNode;

            if (diff.Type == DifferenceType.Changed)
            {
                if (treeNode != null)
                    return treeNode;

                throw new Exception("NODE_NOT_FOUND_IN_TREE");
            }

            if (treeNode != null)
                return treeNode;

            AddMissingNodesToApply(result, diffId);

            return mTreeOperations.FindNode(result, diffId);
        }

        /// <summary>
        /// Added and Moved act on their parent, Deleted and Changed act on the node itself, and any
        /// other type gives -1.
        /// </summary>
        long GetDifferenceId(Difference diff)
        {
            switch (diff.Type)
            {
                case DifferenceType.Added:
                case DifferenceType.Moved:
                    return diff.ParentId;

                case DifferenceType.Deleted:
                case DifferenceType.Changed:
                    return diff.Declaration.Id;

                default:
                    return -1;
            }
        }

        protected virtual TreeNode GetMoveSrcNodeToUndo(TreeNode result, long nodeId)
        {
            TreeNode treeNode = mTreeOperations.FindNode(result, nodeId);
            if (treeNode != null)
                return treeNode;

            AddMissingNodesToUndo(result, nodeId);

            return mTreeOperations.FindNode(result, nodeId);
        }

        /// <summary>
        /// A leaf is cloned as it is, while a container goes through mLoadedTwiceFilter, which is
        /// built on first use over the index.
        /// </summary>
        TreeNode GetNodeToRestore(long nodeId, TreeNode result)
        {
            TreeNode node = mTreeOperations.FindNode(nodeId);

            if (!ContainerDeclaration.IsContainer(node.Declaration))
                return TreeOperations.Clone(node);

            InitializeLoadedTwiceFilter(result);

            return mLoadedTwiceFilter.GetFilteredTree(node);
        }

        void AddMissingNodesToUndo(TreeNode result, long parentId)
        {
            AddMissingNodes(result, parentId, false);
        }

        void AddMissingNodesToApply(TreeNode result, long parentId)
        {
            AddMissingNodes(result, parentId, true);
        }

        /// <summary>
        /// bApply picks the source tree as the donor when applying and the base tree when undoing.
        /// The added nodes are registered through ProcessMissingNodesAdded, which subclasses may
        /// override.
        /// </summary>
        void AddMissingNodes(TreeNode result, long parentId, bool bApply)
        {
            if (!IsMissingNodeRestorerEnabled())
                return;

            InitializeTreeNodeFinder(result);

            MissingNodeRestorer.RestoreResult addedNodes;
            if (bApply)
            {
                 addedNodes = mMissingNodeRestorer.AddMissingNodesFromSource(
                    mTreeOperations, mTreeNodeFinder,
                    result, parentId);
            }
            else
            {
                addedNodes = mMissingNodeRestorer.AddMissingNodesFromAncestor(
                    mTreeOperations, mTreeNodeFinder,
                    result, parentId);
            }

            ProcessMissingNodesAdded(addedNodes.Added);
        }

        /// <summary>
        /// Later calls keep the existing index, which every edit updates, so passing another tree
        /// does not rebuild it.
        /// </summary>
        void InitializeTreeNodeFinder(TreeNode tree)
        {
            if (mTreeNodeFinder != null)
                return;

            mTreeNodeFinder = new TreeNodeFinder(tree);
        }

        void InitializeLoadedTwiceFilter(TreeNode tree)
        {
            if (mLoadedTwiceFilter != null)
                return;

            InitializeTreeNodeFinder(tree);
            mLoadedTwiceFilter = new LoadedTwiceFilter(mTreeNodeFinder);
        }

        /// <summary>
        /// A node deleted earlier in this run comes back with its deleted subtree. Otherwise a new
        /// single node is built from the declaration.
        /// </summary>
        TreeNode GetTreeNodeToAdd(Difference diff)
        {
            if (mDeletedRestorer == null)
                return new TreeNode(diff.Declaration);

            if (!mDeletedRestorer.IsPreviouslyDeletedItem(diff.Declaration.Id))
                return new TreeNode(diff.Declaration);

            return mDeletedRestorer.GetPreviouslyDeleteTree(diff.Declaration.Id);
        }

        void InvalidateMovedNodeFinder()
        {
            if (!IsMovedNodeFinderEnabled())
                return;

            mMovedNodesFinder.Invalidate();
        }

        void InvalidateMovedNodeFinderUnderNode(TreeNode tree, long declarationId)
        {
            if (!IsMovedNodeFinderEnabled())
                return;

            InitializeTreeNodeFinder(tree);
            mMovedNodesFinder.InvalidateUnderNode(declarationId, mTreeNodeFinder);
        }

        bool IsMovedNodeFinderEnabled()
        {
            return mMovedNodesFinder != null;
        }

        bool IsMissingNodeRestorerEnabled()
        {
            return mMissingNodeRestorer != null;
        }

        protected TreeOperations mTreeOperations;
        protected DeletedTreeRestorer mDeletedRestorer;

        /// <summary>
        /// mMovedNodesFinder and mMissingNodeRestorer stay null until their Enable methods run, and
        /// each use checks for that. mTreeNodeFinder and mLoadedTwiceFilter are created on first
        /// use.
        /// </summary>
        MovedNodeFinder mMovedNodesFinder = null;
        TreeNodeFinder mTreeNodeFinder = null;
        MissingNodeRestorer mMissingNodeRestorer = null;
        LoadedTwiceFilter mLoadedTwiceFilter = null;
    }
}
