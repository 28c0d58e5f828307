/*
 * Caches, for each declaration id in a tree, its parent's declaration id and its index among that
 * parent's children; the root's parent is -1. A lookup that misses fills the whole cache from the
 * tree once, after which IsFilled is true. SetDeclarationParent and Remove let callers keep the
 * cache in step as the tree is edited, and Clear makes the next miss refill it.
 * BuildFilledParentNodeCache fills the cache eagerly and also returns an id-to-node map built in
 * the same pass.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class ParentNodeCache
    {
        public ParentNodeCache(TreeNode tree)
        {
            mTree = tree;
        }

        /// <summary>
        /// For a declaration id that occurs twice, the node map keeps the first node reached and
        /// the parent entry keeps the last.
        /// </summary>
        public static ParentNodeCache BuildFilledParentNodeCache(TreeNode tree, out Dictionary<long, TreeNode> nodesByNodeIdCache)
        {
            ParentNodeCache ret = new ParentNodeCache(tree);
            nodesByNodeIdCache = new Dictionary<long, TreeNode>();

            FillParentPlusNodeItemCaches(tree, -1, 0, ret.mCache, nodesByNodeIdCache);
            ret.mbIsAllTreeCached = true;
            return ret;
        }

        public bool IsFilled { get { return mbIsAllTreeCached; } }

        /// <summary>
        /// Clears before filling, so entries added with SetDeclarationParent before the first full
        /// fill are dropped. Once filled, further calls do nothing until Clear.
        /// </summary>
        public void InitializeCache()
        {
            if (mbIsAllTreeCached)
                return;

            mCache.Clear();
            FillParentItemCache(mTree, -1, 0);
            mbIsAllTreeCached = true;
        }

        /// <summary>
        /// Returns the ancestors strictly between the declaration and parentId, nearest to parentId
        /// first, or null if parentId is not an ancestor. For root A &gt; B &gt; C &gt; D, (D, A)
        /// collects C then B and returns [B, C], and (D, C) returns an empty list.
        /// </summary>
        public IList<long> GetItemRelativeParents(long declarationId, long parentId)
        {
            List<long> ret = new List<long>();
            long currentId = GetParentId(declarationId);

            while (!currentId.Equals(-1))
            {
                if (currentId.Equals(parentId))
                {
                    ret.Reverse();
                    return ret;
                }

                ret.Add(currentId);
                currentId = GetParentId(currentId);
            }

            return null;
        }

        /// <summary>
        /// A result of -1 means either root or unknown id. A miss triggers at most one full fill.
        /// </summary>
        internal long GetParentId(long declarationId)
        {
            if (mCache.TryGetValue(declarationId, out var parent))
                return parent.ParentId;

            InitializeCache();

            if (mCache.TryGetValue(declarationId, out parent))
                return parent.ParentId;

            return -1;
        }

        internal int GetPosition(long declarationId)
        {
            if (mCache.TryGetValue(declarationId, out var parent))
                return parent.Position;

            InitializeCache();

            if (mCache.TryGetValue(declarationId, out parent))
                return parent.Position;

            return -1;
        }

        /// <summary>
        /// Returns true if folderItemId is any ancestor, not only the direct parent.
        /// </summary>
        internal bool IsNodeUnderFolder(long declarationId, long folderItemId)
        {
            long currentId = GetParentId(declarationId);

            while (!currentId.Equals(-1))
            {
                if (currentId.Equals(folderItemId))
                    return true;

                currentId = GetParentId(currentId);
            }

            return false;
        }

        /// <summary>
        /// After a full fill a miss is final, so no refill is attempted.
        /// </summary>
        internal bool Contains(long nodeId)
        {
            if (mCache.ContainsKey(nodeId))
                return true;

            if (mbIsAllTreeCached)
                return false;

            InitializeCache();
            return mCache.ContainsKey(nodeId);
        }

        /// <summary>
        /// Ignores a declaration set as its own parent. Otherwise it updates the existing entry in
        /// place or adds a new one.
        /// </summary>
        internal void SetDeclarationParent(long declarationId, long parentId, int position)
        {
            if (declarationId.Equals(parentId))
                return;

            if (mCache.TryGetValue(declarationId, out var oldParent))
            {
                oldParent.Update(parentId, position);
                return;
            }

            mCache.Add(declarationId, new ParentPosition(parentId, position));
        }

        internal void Remove(long declarationId)
        {
            mCache.Remove(declarationId);
        }

        internal void Clear()
        {
            mbIsAllTreeCached = false;
            mCache.Clear();
        }

        /// <summary>
        /// Null children are skipped but still use up an index, so positions match the indices in
        /// Children.
        /// </summary>
        void FillParentItemCache(
            TreeNode node,
            long parentId,
            int position)
        {
            AddNodeParent(node, parentId, position, mCache);

            if (!node.HasChildren)
                return;

            int position2 = 0;
            while (position2 < node.Children.Count)
            {
                if (node.Children[position2] != null)
                    FillParentItemCache(node.Children[position2], node.Declaration.Id, position2);

                position2++;
            }
        }

        static void FillParentPlusNodeItemCaches(
            TreeNode node,
            long parentId,
            int position,
            Dictionary<long, ParentPosition> parentCache,
            Dictionary<long, TreeNode> nodeCache)
        {
            AddNodeParent(node, parentId, position, parentCache);

            if (!nodeCache.ContainsKey(node.Declaration.Id))
            {
                nodeCache[node.Declaration.Id] = node;
            }

            if (!node.HasChildren)
                return;

            for (int i = 0; i < node.Children.Count; i++)
            {
                if (node.Children[i] != null)
                    FillParentPlusNodeItemCaches(node.Children[i], node.Declaration.Id, i, parentCache, nodeCache);
            }
        }

        /// <summary>
        /// Skips a node whose id equals its parent id. Otherwise it adds a new entry, or overwrites
        /// an existing one with the new parent and position.
        /// </summary>
        private static void AddNodeParent(TreeNode node, long parentId, int position, Dictionary<long, ParentPosition> parentCache)
        {
            if (node.Declaration.Id.Equals(parentId))
                return;

            if (!parentCache.TryGetValue(node.Declaration.Id, out var oldParent))
            {
                parentCache.Add(node.Declaration.Id, new ParentPosition(parentId, position));
                return;
            }

            if (IsSameParent(parentId, oldParent.ParentId) && IsSamePosition(position, oldParent.Position))
            {
                return;
            }

            oldParent.Update(parentId, position);
        }

        private static bool IsSameParent(long parent1, long parent2)
        {
            return parent1==parent2;
        }

        private static bool IsSamePosition(int position1, int position2)
        {
            return position1 == position2;
        }

        /// <summary>
        /// Mutable so that an entry can be re-parented in place rather than replaced in the
        /// dictionary.
        /// </summary>
        private class ParentPosition
        {
            internal long ParentId { get; private set; }
            internal int Position { get; private set; }

            internal ParentPosition(long parentId, int position)
            {
                ParentId = parentId;
                Position = position;
            }

            internal void Update(long parentId, int position)
            {
                ParentId = parentId;
                Position = position;
            }
        }


        private TreeNode mTree;
        private Dictionary<long, ParentPosition> mCache = new Dictionary<long, ParentPosition>();
        private bool mbIsAllTreeCached = false;
    }
}
