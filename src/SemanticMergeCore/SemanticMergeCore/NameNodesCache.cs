/*
 * Groups tree nodes by their declaration identifier so nodes with a given name can be looked up
 * directly, and lets matched nodes be removed until the cache is empty.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class NameNodesCache
    {
        internal NameNodesCache (IList<TreeNode> nodesList)
        {
            mNameNodes = BuildNameNodesCache(nodesList);
        }

        internal bool HasNodes()
        {
            return mNameNodes.Count > 0;
        }

        /// <summary>
        /// Returns the cache's own list, not a copy. A null or unknown name gives null.
        /// </summary>
        internal List<TreeNode> GetSameNameNodes(string name)
        {
            if (name == null)
                return null;

            List<TreeNode> nodes;
            if (mNameNodes.TryGetValue(name, out nodes))
                return nodes;

            return null;
        }
        
        /// <summary>
        /// Flattens every group into a new list; nodes sharing a name stay together in their input
        /// order.
        /// </summary>
        internal List<TreeNode> GetNodes()
        {
            List<TreeNode> result = new List<TreeNode>();

            foreach (List<TreeNode> nodes in mNameNodes.Values)
            {
                result.AddRange(nodes);
            }

            return result;
        }
        
        /// <summary>
        /// Looks the node up by its identifier at call time. The key is dropped once its list
        /// empties, so HasNodes turns false after the last removal.
        /// </summary>
        internal void Remove(TreeNode node)
        {
            List<TreeNode> nodes;
            if (!mNameNodes.TryGetValue(node.Declaration.Identifier, out nodes))
                return;

            nodes.Remove(node);

            if (nodes.Count != 0)
                return;

            mNameNodes.Remove(node.Declaration.Identifier);
        }

        Dictionary<string, List<TreeNode>> BuildNameNodesCache(
            IList<TreeNode> nodesList)
        {
            Dictionary<string, List<TreeNode>> nameNodes = 
                new Dictionary<string, List<TreeNode>>();

            // A null or empty input gives an empty dictionary.
            if (nodesList == null || nodesList.Count == 0)
                return nameNodes;

            foreach (TreeNode node in nodesList)
            {
                List<TreeNode> nodes;
                if (nameNodes.TryGetValue(node.Declaration.Identifier, out nodes))
                {
                    nodes.Add(node);
                    continue;
                }

                nodes = new List<TreeNode>() { node };
                nameNodes.Add(node.Declaration.Identifier, nodes);
            }

            return nameNodes;
        }

        Dictionary<string, List<TreeNode>> mNameNodes;
    }
}
