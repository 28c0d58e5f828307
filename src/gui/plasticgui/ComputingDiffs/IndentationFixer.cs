/*
 * Shifts the indentation of declarations by a signed number of columns. The amount comes from
 * comparing a source and a destination reference declaration with TextComparer.GetIndent. A
 * positive shift adds leading whitespace and a negative one strips it, with a tab counting as
 * tabSpaces columns. Each declaration's text, body and end text are shifted alike. The tree
 * variant recurses into children but skips the ids in the exclusion list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class IndentationFixer
    {
        internal static void FixTreeIndentation(
            TreeNode treeNode,
            Declaration srcRefDeclaration,
            Declaration dstRefDeclaration,
            List<long> excludedDeclarationsToFix,
            int tabSpaces)
        {
            TextComparer.Indentation indent = GetIndent(
                srcRefDeclaration, dstRefDeclaration, tabSpaces);
            // A Right indent side gives a positive shift; any other side gives a negative one. For
            // example, length 4 gives +4 or -4.
            int numWhiteSpaces = GetNumWhitespaces(indent);
            FixTreeIndentation(treeNode, numWhiteSpaces, excludedDeclarationsToFix, tabSpaces);
        }

        internal static void FixDeclarationIndentation(
            Declaration declarationToFix,
            Declaration srcRefDeclaration,
            Declaration dstRefDeclaration,
            int tabSpaces)
        {
            TextComparer.Indentation indent = GetIndent(srcRefDeclaration, dstRefDeclaration, tabSpaces);
            int numWhiteSpaces = GetNumWhitespaces(indent);
            FixDeclarationIndentation(declarationToFix, numWhiteSpaces, tabSpaces);
        }

        internal static string FixTextIndentation(string text, int numWhitespaces, int tabSpaces)
        {
            // GetLines keeps each line's terminator, so joining the fixed lines preserves the
            // original line endings.
            List<string> lines = GetLines(text);
            StringBuilder result = new StringBuilder();
            foreach (string line in lines)
                result.Append(FixLineIndentation(line, numWhitespaces, tabSpaces));
            return result.ToString();
        }

        public static void FixTreeIndentation(
            TreeNode treeNode,
            int numWhitespaces,
            List<long> excludedDeclarationsToFix,
            int tabSpaces)
        {
            // A zero shift returns before touching this node or any of its descendants.
            if (numWhitespaces == 0)
                return;

            FixDeclarationIndentation(treeNode.Declaration, numWhitespaces, tabSpaces);

            if (!treeNode.HasChildren)
                return;

            foreach (TreeNode treeNodeChild in treeNode.Children)
            {
                if (treeNodeChild == null)
                    continue;

                // An excluded child is skipped together with its whole subtree, since recursion
                // never reaches it.
                if (IsExcludedNodeToFix(treeNodeChild, excludedDeclarationsToFix))
                {
                    continue;
                }

                FixTreeIndentation(treeNodeChild, numWhitespaces, excludedDeclarationsToFix, tabSpaces);
            }
        }

        public static void FixDeclarationIndentation(
            Declaration declaration, int numWhitespaces, int tabSpaces)
        {
            if (numWhitespaces == 0)
                return;

            // Declarations that implement IBodyDeclaration also have their body shifted; container
            // declarations also have their end text shifted.
            declaration.Text = FixTextIndentation(declaration.Text, numWhitespaces, tabSpaces);

            IBodyDeclaration bodyDeclaration = declaration as IBodyDeclaration;
            if (bodyDeclaration != null && bodyDeclaration.Body != null)
            {
                bodyDeclaration.Body = FixTextIndentation(bodyDeclaration.Body, numWhitespaces, tabSpaces);
            }

            ContainerDeclaration containerDeclaration = declaration as ContainerDeclaration;
            if (containerDeclaration == null)
                return;

            containerDeclaration.EndText = FixTextIndentation(containerDeclaration.EndText, numWhitespaces, tabSpaces);
        }

        public static string FixLineIndentation(string line, int numWhitespaces, int tabSpaces)
        {
            // Lines that TextComparer treats as empty are never re-indented.
            if (TextComparer.IsEmptyLine(line))
                return line;

            if (numWhitespaces > 0)
                return AddLineIndentation(line, numWhitespaces, tabSpaces);

            // Leading spaces and tabs are consumed until the negative shift is used up. A tab can
            // overshoot; for example, -2 on "\tx" with tabSpaces 4 removes the tab and leaves +2,
            // so the result is "  x".
            int i = 0;

            while (i < line.Length && numWhitespaces < 0)
            {
                if (line[i] != WHITESPACE
                    && line[i] != TAB)
                {
                    //we miss "numWhitespaces chars"
                    break;
                }

                int charLength = line[i] == TAB ? tabSpaces : 1;

                i++;
                //increases numWhitespaces because it is negative
                numWhitespaces += charLength;
            }

            line = line.Substring(i);

            return (numWhitespaces > 0) ? AddLineIndentation(line, numWhitespaces, tabSpaces) : line;
        }

        static string AddLineIndentation(string line, int numWhitespaces, int tabSpaces)
        {
            // Tab-based lines get whole tabs for each multiple of tabSpaces and spaces for the
            // remainder. For example, 6 with tabSpaces 4 on "\tfoo" gives one tab, two spaces and
            // then "\tfoo".
            bool hasTabs = line.StartsWith(TAB.ToString()); // the source code is based on tabs
            int numTabs = 0;

            if (hasTabs)
            {
                numTabs = numWhitespaces / tabSpaces;
                numWhitespaces -= (numTabs * tabSpaces);
            }

            return new string(TAB, numTabs) + new string(WHITESPACE, numWhitespaces) + line;
        }

        public static TextComparer.Indentation GetIndent(Declaration leftDeclaration, Declaration rightDeclaration, int tabSpaces)
        {
            // A missing reference declaration or text yields Indentation.Empty instead of
            // comparing.
            if (leftDeclaration == null || rightDeclaration == null)
                return TextComparer.Indentation.Empty;

            return GetIndent(leftDeclaration.Text, rightDeclaration.Text, tabSpaces);
        }

        public static TextComparer.Indentation GetIndent(string leftString, string rightString, int tabSpaces)
        {
            if (leftString == null || rightString == null)
                return TextComparer.Indentation.Empty;

            return TextComparer.GetIndent(GetLines(leftString), GetLines(rightString), tabSpaces);
        }

        static int GetNumWhitespaces(TextComparer.Indentation indentation)
        {
            return indentation.IndentSide == TextComparer.IndentSide.Right ?
                indentation.IndentLength : (-1) * indentation.IndentLength;
        }

        /// <summary>
        /// Splits at "\r", "\n" or "\r\n", keeping each terminator on its line, and keeps
        /// unterminated trailing text as a last line. For example, "a\r\nb\nc" gives "a\r\n", "b\n"
        /// and "c"; null or empty text gives no lines.
        /// </summary>
        public static List<string> GetLines(string text)
        {
            List<string> lines = new List<string>();
            if (string.IsNullOrEmpty(text))
                return lines;

            char currChar;
            int i = 0, lineStart = 0;
            while (i < text.Length)
            {
                currChar = text[i++];

                if (currChar != EOL_R && currChar != EOL_N)
                    continue;

                // A "\r" directly followed by "\n" is one terminator, not two.
                if (i < text.Length && string.Concat(currChar, text[i]) == EOL_RN)
                    i++;

                lines.Add(text.Substring(lineStart, i - lineStart));
                lineStart = i;
            }
            if (lineStart < text.Length)
                lines.Add(text.Substring(lineStart));
            return lines;
        }

        static bool IsExcludedNodeToFix(TreeNode node, List<long> excludedDeclarationsToFix)
        {
            // A null exclusion list excludes nothing.
            if (excludedDeclarationsToFix == null)
                return false;

            return excludedDeclarationsToFix.Contains(node.Declaration.Id);
        }

        const char WHITESPACE = ' ';
        const char TAB = '\t';
        const char EOL_N = '\n';
        const char EOL_R = '\r';
        const string EOL_RN = "\r\n";
    }
}
