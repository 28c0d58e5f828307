/*
 * Builds tree nodes of kind Incomplete for Visual Basic code that does not form a recognised
 * declaration. Each node keeps the code's location, comments and full text so that it is not lost.
 * The identifier is empty. One overload handles an incomplete member and keeps its attribute
 * lists. The other takes any statement and has no attributes to read.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class IncompleteDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.IncompleteDeclaration Build(
            SyntaxTree tree,
            IncompleteMemberSyntax incompleteSyntax)
        {
            // Incomplete code has no name to extract, so every such node shares the empty
            // identifier.
            string identifier = string.Empty;
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, incompleteSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynVB.GetAttributeDeclarationList(incompleteSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(incompleteSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(incompleteSyntax);
            string text = incompleteSyntax.ToFullString();
            return new Codice.Tree.IncompleteDeclaration(identifier, "Incomplete", attributes, leadingComments, trailingComments, locationSpan, text);
        }

        internal static Codice.Tree.IncompleteDeclaration Build(
            SyntaxTree tree,
            StatementSyntax statementSyntax)
        {
            string identifier = string.Empty;
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, statementSyntax.FullSpan);
            // A plain statement has no attribute lists, so it gets an empty list instead of null.
            // This differs from the other overload, which builds its list from the member's
            // attributes.
            List<AttributeDeclaration> attributes = new List<AttributeDeclaration>();
            List<string> leadingComments = RoslynCommon.GetLeadingComments(statementSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(statementSyntax);
            string text = statementSyntax.ToFullString();
            return new Codice.Tree.IncompleteDeclaration(identifier, "Incomplete", attributes, leadingComments, trailingComments, locationSpan, text);
        }

        #endregion
    }
}
