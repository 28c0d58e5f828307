/*
 * Turns one Visual Basic attribute list into a tree node. It gathers the list's location, its
 * leading and trailing comments and its full text. It then gets the parsed attributes from
 * DeclarationRoslynVB and names the node after the first of them.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class AttributeDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.AttributeDeclaration Build(
            SyntaxTree tree,
            AttributeListSyntax attributeSyntax)
        {
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, attributeSyntax.FullSpan);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(attributeSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(attributeSyntax);
            string text = attributeSyntax.ToFullString();
            Codice.Tree.AttributeDeclaration attributeDeclaration = DeclarationRoslynVB.DoGetAttributeDeclaration(attributeSyntax);

            // Only the first attribute supplies the name, so an attribute list written as <A, B>
            // gets the identifier A while still carrying both attributes.
            string identifier = attributeDeclaration.Attributes[0].Identifier;
            return new Codice.Tree.AttributeDeclaration(identifier, "Attribute", leadingComments, trailingComments, locationSpan, text, attributeDeclaration.Attributes);
        }

        #endregion
    }
}
