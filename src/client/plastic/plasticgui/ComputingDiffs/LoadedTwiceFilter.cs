using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    /// <summary>
    /// Removes from a restored subtree every node that the finder already holds, so putting the
    /// subtree back does not load those declarations twice.
    /// </summary>
    internal class LoadedTwiceFilter
    {
        internal LoadedTwiceFilter(TreeNodeFinder finder)
        {
            mTreeNodeFinder = finder;
            mTreeOperations = new TreeOperations();
        }

        internal TreeNode GetFilteredTree(
            TreeNode restoredTree)
        {
            // A non-container has no children to filter, and the same instance is returned rather
            // than a clone.
            if (!ContainerDeclaration.IsContainer(restoredTree.Declaration))
                return restoredTree;

            // Removals go to a clone while the recursion walks the original, so no child
            // collection is changed while it is being enumerated.
            TreeNode filteredTree = TreeOperations.Clone(restoredTree);
            FilterLoadedTwice(restoredTree, filteredTree);

            return filteredTree;
        }

        void FilterLoadedTwice(
            TreeNode restoredNode,
            TreeNode filteredTree)
        {
            // We know the restored node is contained in the filtered tree because
            // it was a merge item requiring a restore so it was previously deleted
            if (mTreeNodeFinder.ContainsNode(restoredNode.Declaration.Id))
            {
                TreeNode parent = TreeNodeFinder.FindParent(restoredNode.Declaration.Id, filteredTree);
                // The removal takes the node's whole subtree with it, so its children are not
                // visited.
                mTreeOperations.RemoveNode(restoredNode.Declaration.Id, parent.Declaration.Id, filteredTree);
                return;
            }

            if (!restoredNode.HasChildren)
                return;

            // It's still possible that the restoredNode contains already loaded children
            // which needs to be removed from the restored tree
            foreach(TreeNode child in restoredNode.Children)
            {
                FilterLoadedTwice(child, filteredTree);
            }
        }

        TreeNodeFinder mTreeNodeFinder;
        TreeOperations mTreeOperations;
    }
}
