using System;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class TreeOperations
    {
        /// <summary>
        /// Returns 0 when the parent has no children list. A node missing from a non-null list
        /// throws.
        /// </summary>
        public static int GetPosition(TreeNode parentNode, TreeNode node)
        {
            if (parentNode.Children == null)
                return 0;

            int position = parentNode.Children.IndexOf(node);
            if (position == -1) // this only happens with corrupted files
                throw new Exception();

            return position;
        }

        /// <summary>
        /// Deep copy: each declaration goes through DeclarationCloner, and children are cloned
        /// recursively in their original order.
        /// </summary>
        public static TreeNode Clone(TreeNode tree)
        {
            TreeNode clonedNode = new TreeNode(DeclarationCloner.Clone(tree.Declaration));

            if (!tree.HasChildren)
                return clonedNode;

            foreach (TreeNode child in tree.Children)
            {
                clonedNode.AddChild(Clone(child));
            }

            return clonedNode;
        }

        public void AddNode(TreeNode node, TreeNode parentNode, int position)
        {
            parentNode.AddChild(node, position);
        }

        /// <summary>
        /// Null children are skipped. The first match in depth-first order wins.
        /// </summary>
        public TreeNode FindNode(TreeNode parent, long nodeId)
        {
            if (parent.Declaration.Id == nodeId)
                return parent;

            if (!parent.HasChildren)
                return null;

            foreach (TreeNode node in parent.Children)
            {
                if (node == null)
                    continue;

                TreeNode child = FindNode(node, nodeId);
                if (child != null)
                    return child;
            }

            return null;
        }

        TreeNode mTree;

        internal void SetTree(TreeNode tree)
        {
            mTree = tree;
        }

        internal TreeNode FindNode(long nodeId)
        {
            if (mTree == null)
                return null;

            return FindNode(mTree, nodeId);
        }

        /// <summary>
        /// parentId must exist in result; otherwise parentNode is null and the call throws.
        /// </summary>
        internal void AddNodeCompletingMissingPositionsIfNeeded(
            TreeNode node, long parentId, int position, TreeNode result)
        {
            TreeNode parentNode = FindNode(result, parentId);

            parentNode.AddChildCompletingMissingPositionsIfNeeded(node, position);
        }

        /// <summary>
        /// Both ids must exist in result, or a null reaches RemoveChild or dereferences a null
        /// parent.
        /// </summary>
        internal void RemoveNode(long nodeId, long parentId, TreeNode result)
        {
            TreeNode parentNode = FindNode(result, parentId);
            TreeNode node = FindNode(result, nodeId);
            parentNode.RemoveChild(node);
        }

        /// <summary>
        /// Both parentId and baseNodeId must exist in result. The new node takes over the old
        /// node's children before the old node leaves the tree.
        /// </summary>
        internal void ReplaceNode(
            TreeNode node, long parentId, int position, long baseNodeId, TreeNode result)
        {
            TreeNode parentNode = FindNode(result, parentId);
            TreeNode nodeToReplace = FindNode(result, baseNodeId);

            // Add declaration children to the new node: we need to check if the
            // parser created the node children and also removed the previous node
            // first because AddChild could throw an exception if the node
            // is already added to the tree
            if (nodeToReplace.HasChildren)
            {
                node.AddChildren(nodeToReplace.Children);
            }

            parentNode.RemoveChild(nodeToReplace);
            // The node is inserted at the given position only after the old node is removed.
            // Position is therefore counted among the remaining children.
            parentNode.AddChild(node, position);
        }

        /// <summary>
        /// prevIdentifier is set only when the node in result was renamed away from the base
        /// identifier. That name then survives the declaration swap.
        /// </summary>
        internal void ReplaceDeclaration(
            Declaration baseDeclaration, Declaration declaration, TreeNode result)
        {
            TreeNode nodeToReplace = FindNode(result, baseDeclaration.Id);
            string prevIdentifier = string.Empty;

            if (baseDeclaration.Identifier != nodeToReplace.Declaration.Identifier)
                prevIdentifier = nodeToReplace.Declaration.Identifier;

            nodeToReplace.SetDeclaration(declaration);

            // This happens in Java when moving the class keyword between
            // EnumDeclaration and NormalClassDeclaration (only difference is class
            // or enum). Handling this use-case would require moving a lot of the
            // node children to the new declaration node if identifiers are the same,
            // because the children below type node won't change by the substitution.
            // For this reason, we keep the filename as identifier while the class
            // keyword status is not resolved by a Rename or other
            // TYPE_DECLARATION change
            if (prevIdentifier == string.Empty)
                return;

            nodeToReplace.Declaration.SetIdentifier(prevIdentifier);
        }

        internal void MoveNode(string currentIdentifier, TreeNode parent, int position,
            long baseNodeId, long baseParentId, MovedType movedType, TreeNode result)
        {
            MoveNode(currentIdentifier, parent, position, baseNodeId, baseParentId, movedType, result, false);
        }

        internal void MoveNodeCompletingMissingPositionsIfNeeded(
            string currentIdentifier, long parentId, int position,
            long baseNodeId, long baseParentId, MovedType movedType, TreeNode result)
        {
            TreeNode parentNode = FindNode(result, parentId);

            MoveNode(currentIdentifier, parentNode, position,
                baseNodeId, baseParentId, movedType, result, true);
        }

        /// <summary>
        /// The clone's children are cleared, so only the node itself is inserted at position.
        /// </summary>
        internal TreeNode AddMissingNode(
            TreeNode missingNode, TreeNode parent, int position)
        {
            // the following code will be executed when the previous parsing process
            // missed a node that needs to be added in the last re-parse

            TreeNode cloned = TreeOperations.Clone(missingNode);
            cloned.ClearChildren();

            parent.AddChild(cloned, position);
            return cloned;
        }

        /// <summary>
        /// baseNodeId must exist in result, or this throws. A rename is applied even when no move
        /// follows.
        /// </summary>
        void MoveNode(
            string currentIdentifier, TreeNode parent, int position,
            long baseNodeId, long baseParentId, MovedType movedType, TreeNode result,
            bool bCompletingMissingPositionsIfNeeded)
        {
            TreeNode source = FindNode(result, baseNodeId);
            if (source == null)
            {
                // something went wrong in the merge
                // Ex: every node in the src tree but a related method wasn't found

                throw new Exception("NODE_NOT_FOUND_IN_TREE");
            }

            if (MovedTypesOperator.ContainsAny(movedType, MovedType.Renamed))
            {
                source.Declaration.SetIdentifier(currentIdentifier);
            }

            if (!MovedTypesOperator.ContainsAny(movedType, MovedType.PositionChanged | MovedType.ParentChanged))
                return; // the operation only renames the node, no need to move it

            TreeNode parentBase = FindNode(result, baseParentId);
            // If the base parent is not in result, the node is added to the new parent without
            // being detached first.
            if (parentBase != null)
            {
                // Detaching before adding keeps the node from appearing under two parents. It also
                // keeps position counted without the node's old slot when the parent is unchanged.
                parentBase.RemoveChild(source);
            }

            if (bCompletingMissingPositionsIfNeeded)
            {
                parent.AddChildCompletingMissingPositionsIfNeeded(source, position);
                return;
            }

            parent.AddChild(source, position);
        }
    }
}
