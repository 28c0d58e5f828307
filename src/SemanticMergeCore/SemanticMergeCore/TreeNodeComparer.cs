using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal static class TreeNodeComparer
    {
        /// <summary>
        /// Deep equality: the declarations are equal and the children are pairwise equal in the
        /// same order.
        /// </summary>
        internal static bool EqualsNode(TreeNode srcNode, TreeNode dstNode)
        {
            if (!DeclarationComparer.EqualsDeclaration(srcNode.Declaration, dstNode.Declaration))
                return false;

            return EqualsChildren(srcNode, dstNode);
        }

        /// <summary>
        /// Compares the declarations only. Children are not considered.
        /// </summary>
        internal static bool Renames(TreeNode srcNode, TreeNode dstNode)
        {
            return DeclarationComparer.Renames(srcNode.Declaration, dstNode.Declaration);
        }

        internal static bool Modifies(
            TreeNode srcNode,
            TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // Default options are None. Compare still adds the ignore flags when
            // IncludeFormatChange is off.
            return Modifies(srcNode, dstNode, textSettings, formatter, CompareOptions.None);
        }

        internal static bool Modifies(
            TreeNode srcNode,
            TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter,
            CompareOptions compareOptions)
        {
            return DeclarationComparer.Modifies(
                srcNode.Declaration,
                dstNode.Declaration,
                compareOptions,
                textSettings,
                formatter);
        }

        static bool EqualsChildren(
            TreeNode srcNode,
            TreeNode dstNode)
        {
            // Null child lists equal only each other. A null list and an empty list differ.
            if (srcNode.Children == null && dstNode.Children == null)
                return true;

            if (srcNode.Children == null || dstNode.Children == null)
                return false;

            if (srcNode.Children.Count != dstNode.Children.Count)
                return false;

            for (int i = 0; i < srcNode.Children.Count; i++)
            {
                if (!EqualsNode(srcNode.Children[i], dstNode.Children[i]))
                    return false;
            }

            return true;
        }
    }
}
