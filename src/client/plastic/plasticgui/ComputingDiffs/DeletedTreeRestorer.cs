/*
 * Records subtrees of a tree as deleted, so later merge steps can ask whether an item was deleted
 * and get back the node it had. The tree is indexed by declaration id only on the first
 * AddAppliedDeletedItem call. Each added item then has its whole subtree registered node by node
 * in the deleted map, so a child of an item added earlier also counts as deleted.
 * GetPreviouslyDeleteTree must only be called for ids that IsPreviouslyDeletedItem reports, or it
 * throws.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class DeletedTreeRestorer
    {
        internal DeletedTreeRestorer(TreeNode tree)
        {
            mTree = tree;
        }

        internal void AddAppliedDeletedItem(
            object itemId)
        {
            // The id-to-node index is built lazily, once, on the first added item; the lookup
            // methods rely only on mDeletedNodes, which exists from construction.
            if (!IsInitialized())
                Initialize();

            // If it's an already added deleted item it's not necessary to add the deleted version
            if (IsDeletedItem(itemId))
                return;

            AddDeletedItem(itemId);
        }

        internal bool IsPreviouslyDeletedItem(
            object itemId)
        {
            return IsDeletedItem(itemId);
        }

        internal TreeNode GetPreviouslyDeleteTree(
            object itemId)
        {
            TreeNode deletedTree;

            if (mDeletedNodes.TryGetValue(itemId, out deletedTree))
                return deletedTree;

            // Asking for an id that was never registered, directly or as a descendant, is treated
            // as a caller error instead of returning null.
            throw new System.NotSupportedException("A deleted tree can only be asked for a previously deleted item");
        }

        void AddDeletedItem(object itemId)
        {
            TreeNode itemTree;
            // Ids that are not in the indexed tree are ignored, so nothing is registered for them.
            if (!mNodesCache.TryGetValue(itemId, out itemTree))
                return;

            // Breadth-first walk: the item and every descendant get their own entry, each mapping
            // to its own node in the tree.
            Queue<TreeNode> queue = new Queue<TreeNode>();
            queue.Enqueue(itemTree);

            while (queue.Count > 0)
            {
                TreeNode currentNode = queue.Dequeue();

                // The indexer overwrites, so registering the same id twice keeps the last node
                // seen.
                mDeletedNodes[currentNode.Declaration.Id] = currentNode;

                if (!currentNode.HasChildren)
                    continue;

                foreach (TreeNode childNode in currentNode.Children)
                    queue.Enqueue(childNode);
            }
        }

        bool IsDeletedItem(object itemId)
        {
            return mDeletedNodes.ContainsKey(itemId);
        }

        bool IsInitialized()
        {
            return mNodesCache != null;
        }

        void Initialize()
        {
            mNodesCache = ItemNodeCacheBuilder.BuildItemsCache(mTree);
        }

        TreeNode mTree;
        Dictionary<object, TreeNode> mNodesCache = null;
        Dictionary<object, TreeNode> mDeletedNodes = new Dictionary<object, TreeNode>();
    }

    /// <summary>
    /// Builds a flat map from declaration id to node over a whole tree, visiting nodes depth-first
    /// in pre-order.
    /// </summary>
    internal static class ItemNodeCacheBuilder
    {
        internal static Dictionary<object, TreeNode> BuildItemsCache(TreeNode tree)
        {
            Dictionary<object, TreeNode> cache = new Dictionary<object, TreeNode>();

            FillItemsCache(tree, cache);

            return cache;
        }

        static void FillItemsCache(TreeNode node, Dictionary<object, TreeNode> cache)
        {
            if (node == null)
                return;

            // A later node with the same id replaces an earlier one; a null root gives an empty
            // map.
            cache[node.Declaration.Id] = node;

            if (!node.HasChildren)
                return;

            foreach (TreeNode child in node.Children)
                FillItemsCache(child, cache);
        }
    }
}
