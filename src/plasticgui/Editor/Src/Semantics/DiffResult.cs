/*
 * Collects the final semantic differences as four typed lists, each entry holding a declaration,
 * its parent's declaration id and its position. Alongside the deleted list it keeps a map of every
 * deleted declaration and all its descendants, keyed by declaration id with the parent id as
 * value. Callers use this map to ask whether a declaration was removed and which deleted ancestor
 * is the top of that removal. Recording a move takes the moved subtree out of the map, so the
 * order in which deletes and moves are added matters.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class DiffResult
    {
        public List<Difference> Added { get { return mAdded; } }
        public List<Difference> Deleted { get { return mDeleted; } }
        public List<DiffChanged> Modified { get { return mModified; } }
        public List<DiffMoved> Moved { get { return mMoved; } }

        /// <summary>
        /// Builds a new list on every get, in the order added, deleted, modified, moved, so editing
        /// the returned list leaves the stored lists unchanged.
        /// </summary>
        public List<Difference> Differences
        {
            get
            {
                List<Difference> fullDiffList = new List<Difference>();

                fullDiffList.AddRange(mAdded);
                fullDiffList.AddRange(mDeleted);
                fullDiffList.AddRange(mModified);
                fullDiffList.AddRange(mMoved);

                return fullDiffList;
            }
        }

        public void AddAdded(Declaration declaration, long parentId, int position)
        {
            mAdded.Add(CreateDiffAdded(declaration, parentId, position));
        }

        public void AddDeleted(TreeNode node, long parentId, int position)
        {
            mDeleted.Add(CreateDiffDeleted(node.Declaration, parentId, position));
            AddUnfilteredDeleted(node, parentId);
        }

        public void AddModified(Declaration declaration, long parentId,
            int position, Declaration baseDeclaration)
        {
            mModified.Add(CreateDiffChanged(declaration, parentId, position, baseDeclaration));
        }

        public void AddMoved(
            MovedType movedType,
            TreeNode node,
            long parentId, int position,
            Declaration baseDeclaration, long baseParentId, int basePosition)
        {
            // Returns without recording anything when the node keeps its position and has neither
            // Renamed nor ParentChanged set. For example, position 3 with base 3 and no flags is
            // skipped, while the same positions with Renamed are kept. A skipped node's subtree
            // also stays in the deleted map.
            if (!IsMoved(movedType, position, basePosition))
                return;

            mMoved.Add(CreateDiffMoved(movedType,
                node.Declaration, parentId, position, baseDeclaration, baseParentId, basePosition));

            // Takes the node and its descendants out of the deleted map; a later AddDeleted
            // covering them would put them back.
            RemoveUnfilteredDeleted(node);
        }

        public static Difference CreateDiffAdded(Declaration declaration, long parentId, int position)
        {
            return new Difference(
                    declaration, parentId, position, DifferenceType.Added);
        }

        public static Difference CreateDiffDeleted(Declaration declaration, long parentId, int position)
        {
            return new Difference(
                declaration, parentId, position, DifferenceType.Deleted);
        }

        public static DiffChanged CreateDiffChanged(
            Declaration declaration, long parentId, int position, Declaration baseDeclaration)
        {
            return new DiffChanged(
                declaration, parentId, position, DifferenceType.Changed, baseDeclaration);
        }

        public static DiffMoved CreateDiffMoved(
            MovedType movedType,
            Declaration declaration, long parentId, int position,
            Declaration baseDeclaration, long baseParentId, int basePosition)
        {
            return new DiffMoved(movedType, declaration, parentId, position,
                DifferenceType.Moved, baseDeclaration, baseParentId, basePosition);
        }

        internal bool IsDeleted(long declarationId)
        {
            return mUnfilteredDeleted.ContainsKey(declarationId);
        }

        /// <summary>
        /// Walks up the parent ids while each id is still in the deleted map and returns the
        /// highest id found. Example: class 10 is deleted under root 1, with method 20 inside it.
        /// For 20 the map gives parent 10, for 10 it gives parent 1, and 1 is absent, so 10 is
        /// returned. An id that was never deleted comes back unchanged.
        /// </summary>
        internal long GetRootOfDeleted(long declarationId)
        {
            TreeNodeWithParent treeNodeWithParent = null;
            long lastDeclarationId = declarationId;

            do
            {
                if (!mUnfilteredDeleted.TryGetValue(declarationId, out treeNodeWithParent))
                    return lastDeclarationId;

                lastDeclarationId = declarationId;

                declarationId = treeNodeWithParent.ParentId;

                // Guards against an entry recorded as its own parent, which would otherwise loop
                // forever.
                if (lastDeclarationId.Equals(declarationId))
                {
                    return lastDeclarationId;
                }

            } while (treeNodeWithParent != null);

            return declarationId;
        }

        internal void CleanDifferences()
        {
            mAdded.Clear();
            mDeleted.Clear();
            mModified.Clear();
            mMoved.Clear();

            mUnfilteredDeleted.Clear();
        }

        void AddUnfilteredDeleted(TreeNode node, long parentId)
        {
            // Uses the indexer, so deleting the same id twice overwrites the entry instead of
            // throwing, and the last parent id wins.
            mUnfilteredDeleted[node.Declaration.Id] = new TreeNodeWithParent(parentId, node);

            if (!node.HasChildren)
                return;

            foreach (TreeNode child in node.Children)
            {
                AddUnfilteredDeleted(child, node.Declaration.Id);
            }
        }

        void RemoveUnfilteredDeleted(TreeNode node)
        {
            // Skips the recursive walk when nothing has been deleted.
            if (mUnfilteredDeleted.Count == 0)
                return;

            mUnfilteredDeleted.Remove(node.Declaration.Id);

            if (!node.HasChildren)
                return;

            foreach (TreeNode child in node.Children)
            {
                RemoveUnfilteredDeleted(child);
            }
        }

        static bool IsMoved(MovedType movedType, int position, int basePosition)
        {
            if (MovedTypesOperator.ContainsAny(movedType, MovedType.Renamed | MovedType.ParentChanged))
            {
                return true;
            }

            return position != basePosition;
        }

        class TreeNodeWithParent
        {
            public TreeNode Node;
            public long ParentId;

            internal TreeNodeWithParent(long parentItemId, TreeNode node)
            {
                ParentId = parentItemId;
                Node = node;
            }
        }

        readonly List<Difference> mAdded = new List<Difference>();
        readonly List<Difference> mDeleted = new List<Difference>();
        readonly List<DiffChanged> mModified = new List<DiffChanged>();
        readonly List<DiffMoved> mMoved = new List<DiffMoved>();

        readonly Dictionary<long, TreeNodeWithParent> mUnfilteredDeleted =
            new Dictionary<long, TreeNodeWithParent>();
    }
}
