/*
 * Builds the FileDeclaration root for a C# compilation unit. Its comments come from the leading
 * trivia of the end-of-file token, which holds what follows the last member. Its text is that
 * token's full text. Parse errors and the start and end of the unit's span without trivia are
 * passed along.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class FileDeclarationRoslynCS
    {
        internal static FileDeclaration Build(SyntaxTree tree, CompilationUnitSyntax file)
        {
            var comments = GetTokenLeadingComments(file.EndOfFileToken);
            var dummyFileText = file.EndOfFileToken.ToFullString();
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, file.FullSpan);

            var errors = RoslynCommon.GetFileErrors(tree, file);

            return new FileDeclaration(
                Language.CSharp,
                comments,
                span,
                string.Empty,
                dummyFileText,
                errors,
                file.Span.Start,
                file.Span.End);
        }

        static List<string> GetTokenLeadingComments(SyntaxToken syntaxToken)
        {
            // Without leading trivia there are no comments, so null is returned instead of an
            // empty list.
            if (!syntaxToken.HasLeadingTrivia)
                return null;

            return GetComments(syntaxToken.LeadingTrivia);
        }

        static List<string> GetComments(SyntaxTriviaList syntaxTriviaList)
        {
            List<string> comments = null;
            foreach (SyntaxTrivia syntaxTrivia in syntaxTriviaList)
            {
                string comment = RoslynCommon.GetCleanTrivia(syntaxTrivia.ToString());
                // Trivia whose cleaned text is empty is skipped, and the list is created only for
                // the first kept comment, so the result stays null when nothing is kept.
                if (comment == string.Empty)
                    continue;

                if (comments == null)
                    comments = new List<string>();

                comments.Add(comment);
            }

            return comments;
        }
    }
}
