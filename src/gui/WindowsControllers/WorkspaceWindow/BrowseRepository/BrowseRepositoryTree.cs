/*
 * Wraps a repository tree snapshot as an IPlasticTree with a single root. The constructor copies
 * the whole TreeNode hierarchy up front into BrowseRepositoryTreeNode objects. It queues a
 * branch-name load for each node, so BrowseRepositoryInfoView can later read those names from the
 * cache. Nodes below an xlink take the xlink's repository spec. SearchChildByExpanding walks a
 * slash-separated path down this prebuilt tree and queues a branch load for each node it reaches.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class BrowseRepositoryTree : IPlasticTree
    {

        public BrowseRepositoryTree(
            TreeNode node, RepositorySpec spec, string nodePath, NodeRelativePath clientPath)
        {
            mRootNode = BuildTree(node, spec, nodePath, clientPath, null);
        }

        public BrowseRepositoryTreeNode GetRootNode()
        {
            return mRootNode;
        }

        /// <summary>
        /// Handles a null wrapper and a null TreeNode alike, so a lookup that found nothing can be
        /// passed straight in.
        /// </summary>
        public static void QueueBranchLoadIfNecessary(BrowseRepositoryTreeNode node)
        {
            if (node?.Node == null)
                return;

            BranchInfoCache.QueueBranchToLoad(node.RepSpec, node.Node.RevInfo.BranchId);
        }

        /// <summary>
        /// The tree exposes one top-level node, the root; every other node is reached through its
        /// children.
        /// </summary>
        int IPlasticTree.GetNodesCount()
        {
            return 1;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return new List<IPlasticTreeNode>() { mRootNode };
        }

        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
        }

        /// <summary>
        /// Empty segments are dropped, so "/src//lib/" walks "src" and then "lib". A path with no
        /// segments, such as "/" or "", returns null rather than the starting node. The walk also
        /// stops with null at the first segment that has no matching child.
        /// </summary>
        public static BrowseRepositoryTreeNode SearchChildByExpanding(
            BrowseRepositoryTreeNode currentTreeNode, string fullPath)
        {
            string[] fullPathSegments = fullPath.Split(
                new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (fullPathSegments.Length == 0)
                return null;

            for (int i = 0; i < fullPathSegments.Length; i++)
            {
                currentTreeNode = GetChild(currentTreeNode, fullPathSegments[i]);

                if (currentTreeNode == null)
                    return null;
            }

            return currentTreeNode;
        }

        static BrowseRepositoryTreeNode GetChild(
            BrowseRepositoryTreeNode parent, string name)
        {
            BrowseRepositoryTreeNode result = parent.GetChild(name);

            QueueBranchLoadIfNecessary(result);
            return result;
        }

        /// <summary>
        /// Recurses depth-first over the source tree. Files, and directories without children,
        /// become leaves. Each child is built with its parent wrapper, so the parent link is set at
        /// construction.
        /// </summary>
        static BrowseRepositoryTreeNode BuildTree(
            TreeNode node,
            RepositorySpec spec,
            string nodePath,
            NodeRelativePath relativePath,
            BrowseRepositoryTreeNode parent)
        {
            BrowseRepositoryTreeNode result = new BrowseRepositoryTreeNode(
                node, spec, nodePath, parent);

            BranchInfoCache.QueueBranchToLoad(spec, node.RevInfo.BranchId);

            if (!BrowseRepositoryInfoView.IsDirectory(node))
                return result;

            if (!node.HasChildren)
                return result;

            foreach (TreeNode child in node.Children)
            {
                // Crossing an xlink switches the spec to the linked repository, and the recursion
                // passes that spec down, so the whole subtree below the xlink uses it.
                RepositorySpec childSpec = GetRepSpec(child, spec);
                // The child's path is derived from this node's path and the child's name by the
                // caller-supplied NodeRelativePath, which is reused at every level.
                string childPath = relativePath.Get(nodePath, child.Name);

                result.Children.Add(
                    BuildTree(child, childSpec, childPath, relativePath, result));
            }

            return result;
        }

        static RepositorySpec GetRepSpec(TreeNode node, RepositorySpec parentSpec)
        {
            if (XlinkTreeNode.IsXlinkNode(node))
                return XlinkTreeNode.GetXlink(node).RepSpec;

            return parentSpec;
        }

        readonly BrowseRepositoryTreeNode mRootNode;
    }
}
