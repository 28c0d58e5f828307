/*
 * Remembers which tree nodes are collapsed, by node key; a node whose key isn't stored counts as
 * expanded, so new nodes show expanded. Every access to the set locks it, so different threads can
 * query and change it. Every node passed in is cast to IPlasticTreeNodeKey, which it must
 * implement.
 */
using System.Collections;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class ExpandedNodesCache
    {
        public ExpandedNodesCache() : this(new List<string>())
        { }

        public ExpandedNodesCache(IEnumerable<string> collapsedNodes)
        {
            // Copied into a set, so duplicate keys in the input are kept once.
            mCollapsedNodes = new HashSet<string>(collapsedNodes);
        }

        public bool IsNodeExpanded(IPlasticTreeNode node)
        {
            string nodeKey = ((IPlasticTreeNodeKey)node).GetKey();

            lock (mCollapsedNodes)
            {
                return !mCollapsedNodes.Contains(nodeKey);
            }
        }

        public void ExpandNode(IPlasticTreeNode node)
        {
            string nodeKey = ((IPlasticTreeNodeKey)node).GetKey();

            lock (mCollapsedNodes)
            {
                mCollapsedNodes.Remove(nodeKey);
            }
        }

        public void CollapseNode(IPlasticTreeNode node)
        {
            string nodeKey = ((IPlasticTreeNodeKey)node).GetKey();

            lock (mCollapsedNodes)
            {
                mCollapsedNodes.Add(nodeKey);
            }
        }

        public List<string> GetCollapsedNodes()
        {
            lock (mCollapsedNodes)
            {
                // A copy is returned so callers can iterate it outside the lock.
                return new List<string>(mCollapsedNodes);
            }
        }

        /// <summary>
        /// Returns only the keys of the given nodes that are stored as collapsed; nodes sharing a
        /// key give it once.
        /// </summary>
        public List<string> GetCollapsedNodes(IEnumerable<IPlasticTreeNode> nodes)
        {
            HashSet<string> collapsedNodes = new HashSet<string>();

            lock (mCollapsedNodes)
            {
                foreach(IPlasticTreeNode node in nodes)
                {
                    string nodeKey = ((IPlasticTreeNodeKey)node).GetKey();
                    if (!mCollapsedNodes.Contains(nodeKey))
                        continue;

                    collapsedNodes.Add(nodeKey);
                }
            }

            return new List<string>(collapsedNodes);
        }

        readonly HashSet<string> mCollapsedNodes;
    }
}
