/*
 * Indexes nodes by Declaration.Id so the node with a given id can be looked up directly. Matched
 * nodes can be removed, and the rest can then be listed.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class IdNodesCache
    {
        internal IdNodesCache(IList<Codice.Tree.TreeNode> nodesList)
        {
            mIdNodes = BuildIdNodesCache(nodesList);
        }

        internal bool HasNodes()
        {
            return mIdNodes.Count > 0;
        }

        internal Codice.Tree.TreeNode GetSameIdNode(long id)
        {
            Codice.Tree.TreeNode result;

            if (mIdNodes.TryGetValue(id, out result))
                return result;

            return null;
        }

        internal IList<Codice.Tree.TreeNode> GetNodes()
        {
            // Returns a copy, so callers can change the list without touching the cache.
            return new List<Codice.Tree.TreeNode>(mIdNodes.Values);
        }

        internal void Remove(Codice.Tree.TreeNode node)
        {
            // Removal goes by the node's id, so whichever node is stored under that id is dropped.
            mIdNodes.Remove(node.Declaration.Id);
        }

        Dictionary<long, Codice.Tree.TreeNode> BuildIdNodesCache(
            IList<Codice.Tree.TreeNode> nodesList)
        {
            Dictionary<long, Codice.Tree.TreeNode> result =
                new Dictionary<long, Codice.Tree.TreeNode>();

            if (nodesList == null || nodesList.Count == 0)
                return result;

            foreach (Codice.Tree.TreeNode node in nodesList)
            {
                // Null entries are skipped. Two nodes with the same id make Dictionary.Add throw
                // ArgumentException.
                if(node == null)
                    continue;

                result.Add(node.Declaration.Id, node);
            }

            return result;
        }

        Dictionary<long, Codice.Tree.TreeNode> mIdNodes;
    }
}
