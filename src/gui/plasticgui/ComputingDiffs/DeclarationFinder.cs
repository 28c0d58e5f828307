/*
 * Finds the innermost declaration whose location span contains a given line, and optionally a
 * column. It descends from the root into the first child that contains the position. It returns
 * null only when the root itself does not contain it.
 */
using Codice.LogWrapper;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class DeclarationFinder
    {
        /// <summary>
        /// Sentinel meaning no column was given, so only lines are checked.
        /// </summary>
        const int UNDEFINED_COLUMN = int.MinValue;

        public static Declaration FindDeclaration(
            TreeNode tree,
            int line)
        {
            return FindDeclaration(tree, line, UNDEFINED_COLUMN);
        }

        public static Declaration FindDeclaration(
            TreeNode tree,
            int line,
            int column)
        {
            TreeNode result = FindNode(tree, line, column);

            if (result == null)
                return null;

            return result.Declaration;
        }

        static TreeNode FindNode(
            TreeNode node,
            int line,
            int column)
        {
            // Returning null here tells the parent to try its next child.
            if (!CheckBounds(node, line, column))
                return null;

            if (!node.HasChildren)
                return node;

            foreach (TreeNode child in node.Children)
                {
                    TreeNode result = FindNode(child, line, column);

                    if (result != null)
                        return result;
                }

            // No child contains the position, so this node is the deepest match.
            return node;
        }

        static bool CheckBounds(
            TreeNode node,
            int line,
            int column)
        {
            int startLine = node.Declaration.LocationSpan.StartLine;
            int endLine = node.Declaration.LocationSpan.EndLine;

            if (startLine > line || endLine < line)
                return false;

            if (!IsDefinedColumn(column))
                return true;

            int startColumn = node.Declaration.LocationSpan.StartColumn;
            int endColumn = node.Declaration.LocationSpan.EndColumn;

            return ((startLine != line || startColumn <= column)
                && (endLine != line || endColumn >= column));
        }

        static bool IsDefinedColumn(int column)
        {
            return !(column == UNDEFINED_COLUMN);
        }
    }
}
