/*
 * Holds one node of the browser tree: the source TreeNode, the repository spec it belongs to, its
 * path relative to the browsed root and a link to its parent. Child wrappers are kept in a list
 * that starts empty and is filled by BrowseRepositoryTree. IPlasticTreeNode is implemented by
 * exposing that list and the parent link, and GetChild lets path lookups find a child by name.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class BrowseRepositoryTreeNode : IPlasticTreeNode
    {
        public BrowseRepositoryTreeNode(
            TreeNode node, RepositorySpec repSpec,
            string relativePath, BrowseRepositoryTreeNode parent)
        {
            Node = node;
            RepSpec = repSpec;
            RelativePath = relativePath;
            mParent = parent;
        }

        /// <summary>
        /// Scans the children in order, comparing names with PathHelper.IsSameName, and returns the
        /// first match or null.
        /// </summary>
        public BrowseRepositoryTreeNode GetChild(string name)
        {
            if (Children == null || Children.Count == 0)
                return null;

            foreach (BrowseRepositoryTreeNode child in Children)
            {
                if (PathHelper.IsSameName(child.Node.Name, name))
                    return child;
            }

            return null;
        }

        /// <summary>
        /// The root is the node whose relative path is the empty string; a null path is not treated
        /// as the root.
        /// </summary>
        public static bool IsRootNode(string relativePath)
        {
            return relativePath == "";
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return Children.Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return Children.Cast<IPlasticTreeNode>();
        }

        public readonly TreeNode Node;
        public readonly RepositorySpec RepSpec;
        public readonly string RelativePath;
        /// <summary>
        /// Null for the root, since BrowseRepositoryTree builds the root with no parent.
        /// </summary>
        private readonly BrowseRepositoryTreeNode mParent;

        public readonly List<BrowseRepositoryTreeNode> Children
            = new List <BrowseRepositoryTreeNode>();
    }
}
