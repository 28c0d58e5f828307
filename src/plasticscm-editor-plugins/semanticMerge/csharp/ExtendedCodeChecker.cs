/*
 * Splits stray text around the top-level declarations of a parsed tree into separate
 * unknown-declaration nodes, so that leading or trailing code holding a brace, bracket, semicolon,
 * comma, hash, quote or slash is not counted as part of a neighbouring declaration.
 * CheckExtendedCode is the single entry point: it walks the root's children, trimming each one's
 * tail and then its head, and then looks at the text after the last declaration. Each cut inserts
 * a new node into the root's child list and moves the original node's Start or End, shrinking its
 * container text lengths to match. UnknownDeclarationsCount and UnknownCodeLength add up how many
 * such nodes were made and how many characters they cover.
 */
using ClangSharp;

namespace Codice.CM.SemanticMerge
{
    internal class ExtendedCodeChecker
    {
        /// <summary>
        /// Any of these characters outside a comment, in a declaration's leading or trailing
        /// extension, marks that text as code of its own.
        /// </summary>
        private readonly char[] FORBIDDEN_CHARACTERS = new char[]
        {
            '{', '}', '[', ']', ';', ',', '#', '\'', '"', '/'
        };

        internal int UnknownCodeLength { get; private set; }
        internal int UnknownDeclarationsCount { get; private set; }

        internal ExtendedCodeChecker(TranslationUnit translationUnit, Node tree)
        {
            mTranslationUnit = translationUnit;
            mTree = tree;
        }

        internal void CheckExtendedCode()
        {
            // Walks backwards so that nodes inserted at or after index i never shift the indices
            // of children still to be visited.
            for (int i = mTree.Children.Count - 1; i >= 0; i--)
                CheckExtendedDeclaration(mTree.Children[i], i);

            CheckExtendedUnitTranslation();
        }

        private void CheckExtendedDeclaration(Node node, int nodePosition)
        {
            // The end is handled first. It inserts at nodePosition + 1, and the later start
            // insertion at nodePosition pushes both the node and its tail piece one place on,
            // leaving the order head, node, tail. With the calls swapped, the tail would land
            // between the head and the node.
            CheckExtendedDeclarationEnd(node, nodePosition);
            CheckExtendedDeclarationStart(node, nodePosition);
        }

        private void CheckExtendedDeclarationStart(Node node, int nodePosition)
        {
            int invalidExtendedCodePosition;

            if (!TryFindInvalidExtendedCode(
                node.Start,
                node.DeclarationStart,
                out invalidExtendedCodePosition))
                return;

            // For a preprocessor directive, whose Alias is the directive name, everything up to
            // DeclarationStart becomes unknown. Otherwise the cut falls just after the forbidden
            // character, moved past the whitespace that follows. Example: Start 10, a ';' at 14
            // and two spaces after it give a head node [10, 17) and a new Start of 17.
            invalidExtendedCodePosition = Preprocessor.mDirectives.Contains(node.Alias) ?
                node.DeclarationStart :
                GetExtendedPosition(invalidExtendedCodePosition + 1);

            Node unknownDeclaration = GenerateUnknownDeclaration(
                node.Start,
                invalidExtendedCodePosition);

            mTree.Children.Insert(nodePosition, unknownDeclaration);

            // ContainerTextLength counts from Start, so it loses exactly the characters handed to
            // the head node.
            if (node.HasContainerTextLength())
                node.ContainerTextLength -= (invalidExtendedCodePosition - node.Start);

            node.Start = invalidExtendedCodePosition;
        }

        private void CheckExtendedDeclarationEnd(Node node, int nodePosition)
        {
            // Only a declaration whose text up to DeclarationEnd ends in '}' or ';', and whose
            // stretch from DeclarationEnd to End holds a forbidden character, gets its tail split
            // off.
            if (IsValidExtendedDeclarationEnd(node))
                return;

            // The tail piece begins at the first non-whitespace character after DeclarationEnd and
            // runs to the old End. That position then becomes the node's new End.
            node.DeclarationEnd = GetExtendedPosition(node.DeclarationEnd);

            Node unknownDeclaration = GenerateUnknownDeclaration(
                node.DeclarationEnd,
                node.End);

            mTree.Children.Insert(nodePosition + 1, unknownDeclaration);

            if (node.HasContainerEndTextLength())
                node.ContainerEndTextLength -= (node.End - node.DeclarationEnd);

            node.End = node.DeclarationEnd;
        }

        private void CheckExtendedUnitTranslation()
        {
            // While ContainerEndTextLength is still -1, this start lies past End - 1, so the
            // backward scan does nothing and no node is added.
            int translationUnitEnd = mTree.End - mTree.ContainerEndTextLength;

            bool isForbiddenCharFound = false;

            int i = mTree.End - 1;

            while (i >= translationUnitEnd)
            {
                // Scans back from the last character. Any character outside a comment other than a
                // line feed or carriage return stops the scan, and that includes spaces.
                if (IsForbiddenCharInTranslationUnitEndText(i))
                {
                    isForbiddenCharFound = true;
                    break;
                }

                i--;
            }

            if (!isForbiddenCharFound)
                return;

            // Example: root End 100 equal to the source length, trailing length 10, a '}' at 95
            // and line breaks at 96 to 99. The scan starts at 90 and stops at 95. i then becomes
            // 96 and, after the whitespace skip, 100. The result is an unknown node [90, 100) and
            // a trailing length of 0.
            i++;

            i = GetExtendedPosition(i);

            Node unknownDeclaration = GenerateUnknownDeclaration(translationUnitEnd, i);
            mTree.Children.Add(unknownDeclaration);

            mTree.ContainerEndTextLength = mTranslationUnit.AsciiSource.Length - i;
        }

        private Node GenerateUnknownDeclaration(int start, int end)
        {
            // Nodes made here carry a null alias, so Node.Alias falls back to its kind table and
            // reports them as unknown.
            UnknownDeclarationsCount++;
            UnknownCodeLength += (end - start);
            return new Node(mTranslationUnit,
                string.Empty,
                null,
                start,
                end,
                CursorKind.UnknownDeclaration);
        }

        private bool TryFindInvalidExtendedCode(int start, int end, out int position)
        {
            position = CharacterFinder
                .FindOutsideCommentsInRange(mTranslationUnit, start, end, FORBIDDEN_CHARACTERS);

            return (position != NOT_FOUND_POSITION);
        }

        /// <summary>
        /// Advances position over the whitespace at the start of the text GetText returns from
        /// there; for text beginning '  int', position 20 becomes 22.
        /// </summary>
        private int GetExtendedPosition(int position)
        {
            string text = mTranslationUnit.GetText(position);
            int distanceToNextToken = text.Length - text.TrimStart().Length;
            position = position + distanceToNextToken;
            return position;
        }

        private bool IsValidExtendedDeclarationEnd(Node node)
        {
            string text = mTranslationUnit.GetText(
                node.Start,
                node.DeclarationEnd - node.Start);
            // Trailing whitespace is trimmed first, so a declaration ending in '} ' or ';\n' still
            // counts as closed.
            bool isValidDeclarationEnd = text.TrimEnd().EndsWith(CLOSE_BRACE) ||
                text.TrimEnd().EndsWith(SEMICOLON);

            int invalidExtendedCodeIndex;
            bool isInvalidExtendedCodeFound = TryFindInvalidExtendedCode(
                    node.DeclarationEnd,
                    node.End,
                    out invalidExtendedCodeIndex);

            return !isValidDeclarationEnd || !isInvalidExtendedCodeFound;
        }

        private bool IsForbiddenCharInTranslationUnitEndText(int position)
        {
            // Reads the single character at position for the line-break and comment tests.
            string text = mTranslationUnit.GetText(position, 1);

            return text != NEW_LINE &&
                text != CARRIAGE_RETURN &&
                !CommentsChecker.IsWithinComment(mTranslationUnit, position);
        }

        private const string CLOSE_BRACE = "}";
        private const string SEMICOLON = ";";
        private const string NEW_LINE = "\n";
        private const string CARRIAGE_RETURN = "\r";

        private const int NOT_FOUND_POSITION = -1;

        private TranslationUnit mTranslationUnit;
        private Node mTree;
    }
}
