/*
 * Wraps an incomplete member, syntax the parser could not complete as a declaration, in an
 * IncompleteDeclaration node with the alias "incomplete", keeping its span, attributes, comments
 * and full text.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static class IncompleteDeclarationRoslynCS
    {
        internal static IncompleteDeclaration Build(SyntaxTree tree, IncompleteMemberSyntax incompleteSyntax)
        {
            // Such a member has no name to read, so the identifier is left empty.
            string identifier = string.Empty;
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, incompleteSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(incompleteSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(incompleteSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(incompleteSyntax);
            string fullText = incompleteSyntax.ToFullString();

            return new IncompleteDeclaration(identifier, "incomplete", attributes, leadingComments, trailingComments, span, fullText);
        }
    }
}
