/*
 * Turns one bracketed attribute list from a Roslyn syntax tree into a standalone attribute
 * declaration node. It reuses DeclarationRoslynCS to parse the individual attributes and names the
 * node after the first one.
 */
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static class AttributeDeclarationRoslynCS
    {
        internal static AttributeDeclaration Build(SyntaxTree tree, AttributeListSyntax attributeSyntax)
        {
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, attributeSyntax.FullSpan);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(attributeSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(attributeSyntax);
            string body = attributeSyntax.ToFullString();

            AttributeDeclaration attributeDeclaration = DeclarationRoslynCS.DoGetAttributeDeclaration(attributeSyntax);
            // The node is named after the first attribute only, so "[Serializable, Obsolete]" is
            // named "Serializable". The list must therefore hold at least one attribute.
            string identifier = attributeDeclaration.Attributes[0].Identifier;

            return new AttributeDeclaration(identifier, CSharpDeclarationsAlias.Attribute,
                leadingComments, trailingComments, locationSpan, body,
                attributeDeclaration.Attributes);
        }
    }
}
