/*
 * Merges preprocessor directives into a declaration tree and prunes macro expansions that sit
 * inside other code. ProcessPreprocessorDirectives collects directives from Preprocessor and drops
 * those overlapping a declaration. It then appends the rest to the root, sorts the tree and
 * rebuilds the caller's flat declaration list from it, so the list and the tree end in the same
 * order. FilterInnerMacroExpansion removes macro-expansion nodes that overlap another declaration
 * or lie between an opening and a closing brace, taking them out of both the list and every
 * container's children.
 */
using System.Collections.Generic;

using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class PreprocessorFilter
    {

        internal PreprocessorFilter(TranslationUnit translationUnit)
        {
            mTranslationUnit = translationUnit;
        }

        internal void ProcessPreprocessorDirectives(
            Tree tree,
            List<Node> declarations)
        {
            Preprocessor preprocessor = new Preprocessor(mTranslationUnit);

            List<Node> directives = preprocessor.GetDirectives();

            // Must run before the directives are added to the root, or they would be tested
            // against an unsorted mix.
            RemoveInnerPreprocessorDirectives(
                tree.Root,
                directives,
                declarations);

            tree.Root.Children.AddRange(directives);

            DeclarationsSorter.Sort(tree.Root);

            // The list is refilled in place, so callers holding the same list instance see the
            // sorted order.
            declarations.Clear();
            declarations.AddRange(
                DeclarationsSorter.GetDeclarationList(tree.Root));
        }

        internal void FilterInnerMacroExpansion(
            Tree tree,
            List<Node> declarations)
        {
            HashSet<Node> toRemove = new HashSet<Node>();
            // Walks backwards so that removing the node at i leaves the lower indices, which are
            // still to be checked, in place.
            for (int i = declarations.Count - 1; i >= 0; i--)
            {
                Node node = declarations[i];

                if (!IsMacroExpansion(node))
                    continue;

                if (IsInDeclaration(node, declarations) ||
                    IsMacroExpansionBetweenBraces(node, i, declarations))
                {
                    declarations.Remove(node);
                    toRemove.Add(node);
                }
            }

            // The same nodes are removed from the children of every container reached by the
            // visitor, not only the root.
            Visitor.VisitContainerNodes(tree.Root,
                node => node.Children.RemoveAll(child => toRemove.Contains(child)));
        }

        private void RemoveInnerPreprocessorDirectives(
            Node root,
            List<Node> directives,
            List<Node> declarations)
        {
            // Backwards iteration keeps RemoveAt from skipping the element after each removal.
            for (int i = directives.Count - 1; i >= 0; i--)
            {
                Node directive = directives[i];

                if (IsInDeclaration(directive, declarations))
                    directives.RemoveAt(i);
            }
        }

        private bool IsInDeclaration(
            Node node,
            List<Node> declarations)
        {
            foreach (Node declaration in declarations)
            {
                // A node is compared by reference and never counts as inside itself.
                if (node == declaration)
                    continue;

                if (IsInnerDeclaration(declaration, node))
                    return true;
            }

            return false;
        }

        private bool IsInnerDeclaration(Node node, Node nodeToCheck)
        {
            // Two spans count as overlapping when either endpoint of nodeToCheck falls inside
            // node's range, bounds included. So a directive [50, 60) counts as inside a
            // declaration [10, 50) because its Start equals that End.
            bool isInnerStartIndex =
                nodeToCheck.End >= node.Start &&
                nodeToCheck.End <= node.End;

            bool isInnerEndIndex =
                nodeToCheck.Start >= node.Start &&
                nodeToCheck.Start <= node.End;

            return isInnerStartIndex || isInnerEndIndex;
        }

        private bool IsMacroExpansionBetweenBraces(
            Node node,
            int index,
            List<Node> declarations)
        {
            // The search window runs from the Start of the nearest preceding declaration that is
            // not a macro expansion (or 0) to the Start of the nearest following one (or the end
            // of the source). Both range checks must succeed: an opening brace before the macro
            // and a closing brace after it, outside comments.
            int startPosition = GetStartPositionForMacroSearch(index - 1, declarations);
            int endPosition = GetEndPositionForMacroSearch(index + 1, declarations);

            bool isMacroInBraces =
                CharacterFinder.IsOutsideCommentsInRange(
                    mTranslationUnit,
                    startPosition,
                    node.Start,
                    OPEN_BRACE_CHAR) &&
                CharacterFinder.IsOutsideCommentsInRange(
                    mTranslationUnit,
                    node.End,
                    endPosition,
                    CLOSING_BRACE_CHAR);

            return isMacroInBraces;
        }

        private int GetStartPositionForMacroSearch(
            int startIndex,
            List<Node> declarations)
        {
            for (int i = startIndex; i >= 0; i--)
            {
                if (!IsMacroExpansion(declarations[i]))
                    return declarations[i].Start;
            }

            return 0;
        }

        private int GetEndPositionForMacroSearch(
            int endIndex,
            List<Node> declarations)
        {
            for (int i = endIndex; i < declarations.Count; i++)
            {
                if (!IsMacroExpansion(declarations[i]))
                    return declarations[i].Start;
            }

            // With no non-macro declaration after the index, the search runs to the end of the
            // source.
            return mTranslationUnit.AsciiSource.Length;
        }

        private bool IsMacroExpansion(Node node)
        {
            return node.CursorKind == CursorKind.MacroExpansion;
        }

        private static readonly char[] OPEN_BRACE_CHAR = new char[] { '{' };
        private static readonly char[] CLOSING_BRACE_CHAR = new char[] { '}' };

        TranslationUnit mTranslationUnit;
    }
}
