/*
 * Builds the tree node for a whole Visual Basic file. The file's comments are read from the trivia
 * before the end-of-file token, which is whatever follows the last member. The stored text is only
 * that token's full text. Parse diagnostics are attached as errors, and the node also records the
 * start and end of the file's span without trivia.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;

using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class FileDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.FileDeclaration Build(
            SyntaxTree tree,
            CompilationUnitSyntax file)
        {
            List<string> leadingComments = ProcessEndOfLineToken(file.EndOfFileToken);
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, file.FullSpan);
            string text = file.EndOfFileToken.ToFullString();
            // VB files have no enclosing container, so the signature is empty.
            string containerSignature = string.Empty;
            List<Error> errors = RoslynCommon.GetFileErrors(tree, file);

            return new Codice.Tree.FileDeclaration(Language.VB, leadingComments, locationSpan, containerSignature, text,
                errors, file.Span.Start, file.Span.End);
        }

        /// <summary>
        /// Returns null when the end-of-file token has no leading trivia.
        /// </summary>
        static List<string> ProcessEndOfLineToken(
            SyntaxToken syntaxToken)
        {
            if (!syntaxToken.HasLeadingTrivia)
                return null;

            return GetComments(syntaxToken.LeadingTrivia);
        }

        /// <summary>
        /// Keeps each trivia item whose text is not empty once line breaks are removed and it is
        /// trimmed. It returns null rather than an empty list when no such item exists.
        /// </summary>
        static List<string> GetComments(SyntaxTriviaList syntaxTriviaList)
        {
            List<string> result = null;
            foreach (SyntaxTrivia item in syntaxTriviaList)
            {
                string rawComment = RoslynCommon.GetCleanTrivia(item.ToString());

                if (rawComment == string.Empty)
                    continue;

                if (result == null)
                    result = new List<string>();

                result.Add(rawComment);
            }

            return result;
        }

        #endregion
    }
}
