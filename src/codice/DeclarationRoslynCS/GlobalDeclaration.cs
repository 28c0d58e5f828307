/*
 * Wraps a top-level statement of a C# file in a GlobalDeclaration node with the alias "global
 * statement", keeping its span, attributes, comments and full text.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static class GlobalDeclarationRoslynCS
    {
        internal static GlobalDeclaration Build(SyntaxTree tree, GlobalStatementSyntax globalSyntax)
        {
            // Statements have no name, so the identifier is empty.
            string identifier = string.Empty;
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, globalSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(globalSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(globalSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(globalSyntax);
            string fullText = globalSyntax.ToFullString();
            // These positions come from Span, which leaves out leading and trailing trivia, while
            // the location span uses FullSpan and includes it.
            int startPosition = globalSyntax.Span.Start;
            int endPosition = globalSyntax.Span.End;

            return new GlobalDeclaration(identifier, "global statement", attributes, leadingComments, trailingComments, span, fullText, startPosition, endPosition);
        }
    }
}
