/*
 * Finds nodes and their parents by declaration id with recursive depth-first searches from the
 * root. Folder membership and containment checks instead go through a ParentNodeCache built from
 * the same tree. AddDeclaration, MoveDeclaration and RemoveDeclaration keep that cache in step
 * with tree edits, but change nothing while it is not filled; removing a container declaration
 * clears the whole cache. Searches always see the tree's current shape, since the cache is the
 * only thing stored.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class TreeNodeFinder
    {
        TreeNode mTree;
        ParentNodeCache mParentsCache;

        public TreeNodeFinder(TreeNode tree)
        {
            mTree = tree;
            mParentsCache = new ParentNodeCache(tree);
        }

        public TreeNode GetNode(long id)
        {
            return FindNode(id, mTree);
        }

        /// <summary>
        /// Returns -1 when the id belongs to the root or is not in the tree.
        /// </summary>
        internal long GetParentId(long id)
        {
            TreeNode pnode = GetParentNode(id);

            if (pnode == null)
                return -1;

            return pnode.Declaration.Id;
        }

        public TreeNode GetParentNode(long id)
        {
            return FindParent(id, mTree);
        }

        /// <summary>
        /// Searches in preorder and returns the first match, so with duplicate ids the first one
        /// met depth-first wins.
        /// </summary>
        public static TreeNode FindNode(long id, TreeNode root)
        {
            if (root.Declaration.Id == id)
                return root;

            if (!root.HasChildren)
                return null;

            foreach (TreeNode child in root.Children)
            {
                TreeNode node = FindNode(id, child);

                if (node != null)
                    return node;
            }

            return null;
        }

        public static TreeNode FindParent(TreeNode node, TreeNode root)
        {
            return FindParent(node.Declaration.Id, root);
        }

        /// <summary>
        /// Matches ids only on children, so asking for the root's own id returns null.
        /// </summary>
        public static TreeNode FindParent(long id, TreeNode root)
        {
            if (!root.HasChildren)
                return null;

            foreach (TreeNode child in root.Children)
            {
                if (child.Declaration.Id == id)
                    return root;

                TreeNode parent = FindParent(id, child);

                if (parent != null)
                    return parent;
            }

            return null;
        }

        // in these methods id is the "possible parent" node: tells whether idToCheck is under node id

        internal bool IsUnderNode(long idToCheck, long id)
        {
            // FindNode on the node itself returns that same node, because the search starts at a
            // root that matches.
            TreeNode node = GetNode(idToCheck);
            TreeNode parentToCheck = FindNode(node.Declaration.Id, node);
            return IsUnderNode(parentToCheck, id);
        }

        internal bool IsNodeUnderFolder(long declarationId, long folderDeclarationId)
        {
            return mParentsCache.IsNodeUnderFolder(declarationId, folderDeclarationId);
        }

        public void AddDeclaration(
            long declarationId, long parentId, int position)
        {
            if (!mParentsCache.IsFilled)
                return;

            mParentsCache.SetDeclarationParent(declarationId, parentId, position);
        }

        public void MoveDeclaration(
            long declarationId,
            long srcParentId, int srcPosition,
            long dstParentId, int dstPosition)
        {
            // The cache is updated only once it has been filled; before that, edits are not
            // recorded.
            if (!mParentsCache.IsFilled)
                return;

            // A move to the same parent and position leaves the cache unchanged.
            if (srcParentId == dstParentId && srcPosition == dstPosition)
                return;

            mParentsCache.SetDeclarationParent(declarationId, dstParentId, dstPosition);
        }

        public void RemoveDeclaration(long declarationId, bool bIsContainerDeclaration)
        {
            if (bIsContainerDeclaration)
            {
                // Some implementations, such as C#, do not effectively
                // add or remove nodes to the node tree, but only modify
                // existing ones. As a result, we need to invalidate our
                // declaration-parent cache in case of claiming
                // (and thereby modifying) a new node

                Invalidate();
                return;
            }

            mParentsCache.Remove(declarationId);
        }

        public bool ContainsNode(long nodeId)
        {
            return mParentsCache.Contains(nodeId);
        }

        public void Invalidate()
        {
            mParentsCache.Clear();
        }

        /// <summary>
        /// Walks up one parent at a time, and each step searches the whole tree from mTree again. A
        /// node counts as under itself, so equal ids give true.
        /// </summary>
        bool IsUnderNode(TreeNode nodeToCheck, long id)
        {
            if (nodeToCheck == null)
                return false;

            if (nodeToCheck.Declaration.Id == id)
                return true;

            TreeNode parent = FindParent(nodeToCheck, mTree);
            return IsUnderNode(parent, id);
        }
    }
}
