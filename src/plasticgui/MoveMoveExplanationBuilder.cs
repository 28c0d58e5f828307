/*
 * Builds trimmed source, base and destination trees for a moved/moved conflict so each side shows
 * where the declaration sits. Each tree is a new node for the original root, a chain of new nodes
 * for the declaration's parents, and under the innermost parent the declaration with its nearest
 * siblings. Fake nodes mark where further siblings were left out.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class MoveMoveExplanationBuilder
    {
        public static MoveMoveExplanation GetMoveExplanation(
            TreeNode srcTree,
            TreeNode baseTree,
            TreeNode dstTree,
            MovedMovedConflict movedConflict)
        {
            TreeNode srcNode = GetContextTreeNode(
                srcTree, movedConflict.SrcDiff.Declaration);

            // The base side is found through the conflict's Src.BaseDeclaration, because the base
            // tree has neither diff's declaration.
            TreeNode baseNode = GetContextTreeNode(
                baseTree, movedConflict.Src.BaseDeclaration);

            TreeNode dstNode = GetContextTreeNode(
                dstTree, movedConflict.DstDiff.Declaration);

            return new MoveMoveExplanation(
                srcNode, baseNode, dstNode, movedConflict);
        }

        static TreeNode GetContextTreeNode(
            TreeNode root,
            Declaration declaration)
        {
            List<TreeNode> context = CreateContext(root, declaration);

            // Fills the whole hierarchy to be able to find the class and namespaces
            List<Declaration> parents = BuilderUtils.GetParentDeclarations(
                declaration, root, GetParentDeclarationMode.IncludeOnlyParents);

            // A new node is built from the root's declaration, so the original root's children are
            // not carried over.
            TreeNode ret = new TreeNode(root.Declaration);
            TreeNode temp = ret;

            foreach (Declaration parent in parents)
            {
                // Parent lists can include the root, which is already the top node, so it is
                // skipped to avoid nesting the root inside itself.
                if (parent.Id == root.Declaration.Id)
                    continue;

                TreeNode treeNodeAux = new TreeNode(parent);
                temp.AddChild(treeNodeAux);
                temp = treeNodeAux;
            }

            // The context nodes are the original tree's nodes, hung under the last parent in the
            // chain, or straight under the new root when no parents remain.
            foreach (TreeNode child in context)
            {
                temp.AddChild(child);
            }

            return ret;
        }

        //gets the previous sibling, the node and the next sibling (if there are any)
        static List<TreeNode> CreateContext(TreeNode root, Declaration declaration)
        {
            List<TreeNode> context = new List<TreeNode>();

            TreeNode node = TreeNodeFinder.FindNode(declaration.Id, root);

            TreeNode parent = TreeNodeFinder.FindParent(node, root);

            // Example: with children [A, B, C, D] and the node at C, index 2, the context is fake,
            // B, C, D, fake. With [A, B] and the node at A, it is A, B, fake.
            int index = parent.Children.IndexOf(node);

            if (index > 0)
            {
                context.Add(CreateFakeContextNode());
                context.Add(parent.Children[index - 1]);
            }

            context.Add(node);

            if (index < parent.Children.Count - 1)
            {
                context.Add(parent.Children[index + 1]);
                context.Add(CreateFakeContextNode());
            }

            return context;
        }

        /// <summary>
        /// The fake declaration stands for the siblings left out beyond the immediate neighbours.
        /// </summary>
        static TreeNode CreateFakeContextNode()
        {
            return new TreeNode(new FakeDeclaration());
        }
    }
}
