/*
 * Roslyn helpers shared by the language builders. They turn a syntax span into zero-based start
 * and end line and column positions. They also format parse diagnostics as errors, cut a header
 * from the source text, and collect non-blank trivia as comment strings. Every comment helper
 * returns null rather than an empty list when nothing is found, so callers must accept null
 * comments.
 */
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace Codice.CM.SemanticMerge
{
    internal static class RoslynCommon
    {
        internal static Codice.Tree.LocationSpan GetLocationSpan(SyntaxTree tree, TextSpan nodeSpan)
        {
            try
            {
                // Shortens a non-empty span by one so that the end position is the last character
                // itself, not the one after it. A span starting at 10 with length 5 becomes
                // 10..13, and the end column is that of character 13. Empty spans are used as they
                // are.
                TextSpan textSpan = nodeSpan.IsEmpty ? nodeSpan : new TextSpan(nodeSpan.Start, nodeSpan.Length - 1);

                FileLinePositionSpan lineSpan = tree.GetLineSpan(textSpan, default);
                return new Codice.Tree.LocationSpan(
                    lineSpan.StartLinePosition.Line,
                    lineSpan.StartLinePosition.Character,
                    lineSpan.EndLinePosition.Line,
                    lineSpan.EndLinePosition.Character);
            }
            catch
            {
                return Codice.Tree.LocationSpan.Default;
            }
        }

        internal static List<Codice.Tree.Error> GetFileErrors(SyntaxTree tree, SyntaxNode fileNode)
        {
            // Returns null, not an empty list, when the file node carries no diagnostics.
            if (!fileNode.ContainsDiagnostics)
                return null;

            List<Codice.Tree.Error> result = new List<Codice.Tree.Error>();

            foreach (Diagnostic diagnostic in tree.GetDiagnostics())
            {
                FileLinePositionSpan lineSpan = diagnostic.Location.GetLineSpan();
                string fullMessage = string.Format("({0},{1}): {2}",
                    lineSpan.StartLinePosition.Line + 1,
                    lineSpan.StartLinePosition.Character + 1,
                    diagnostic.GetMessage());

                result.Add(new Codice.Tree.Error(fullMessage));
            }

            return result;
        }

        /// <summary>
        /// Returns the source from the start of the node's full span, which includes its leading
        /// trivia, up to beginTokenStart. The caller must pass a position at or after that start.
        /// </summary>
        internal static string GetHeaderFromContainerNode(
            SyntaxNode typeSyntax,
            int beginTokenStart)
        {
            string text = typeSyntax.SyntaxTree.ToString();

            int fullSpanStart = typeSyntax.FullSpan.Start;

            return text.Substring(
                    fullSpanStart,
                    beginTokenStart - fullSpanStart);
        }

        internal static List<string> GetLeadingComments(SyntaxNode node)
        {
            if (!node.HasLeadingTrivia)
                return null;

            return GetComments(node.GetLeadingTrivia());
        }

        internal static List<string> GetTrailingComments(SyntaxNode node)
        {
            if (!node.HasTrailingTrivia)
                return null;

            return GetComments(node.GetTrailingTrivia());
        }

        /// <summary>
        /// Removes every CRLF pair and then trims. A lone LF inside the text is kept, while one at
        /// either end is trimmed away.
        /// </summary>
        internal static string GetCleanTrivia(string triviaText)
        {
            return triviaText.Replace("\r\n", "").Trim();
        }

        /// <summary>
        /// Every trivia item whose cleaned text is not empty is kept, so directives and other
        /// non-comment trivia can appear alongside comments. Whitespace and line breaks are
        /// dropped.
        /// </summary>
        internal static List<string> GetComments(SyntaxTriviaList commonSyntaxTriviaList)
        {
            List<string> result = null;
            foreach (SyntaxTrivia item in commonSyntaxTriviaList)
            {
                string rawComment = GetCleanTrivia(item.ToFullString());

                if (rawComment == string.Empty)
                    continue;

                if (result == null)
                    result = new List<string>();

                result.Add(rawComment);
            }

            return result;
        }
    }
}
