/*
 * Builds a tree node for a Visual Basic Delegate statement. It collects the delegate's name,
 * location, attribute lists, comments, full text, modifiers and parameters, using the shared
 * helpers in DeclarationRoslynVB and RoslynCommon. A delegate is a single statement with no body.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class DelegateDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.DelegateDeclaration Build(
            SyntaxTree tree,
            DelegateStatementSyntax delegateSyntax)
        {
            // ValueText gives the name without escaping brackets, so [Step] becomes Step.
            string identifier = delegateSyntax.Identifier.ValueText;
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, delegateSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynVB.GetAttributeDeclarationList(delegateSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(delegateSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(delegateSyntax);
            string text = delegateSyntax.ToFullString();
            List<string> modifiers = DeclarationRoslynVB.GetModifiers(delegateSyntax.Modifiers);
            // A delegate declared without parentheses has a null ParameterList. GetParameters
            // turns that into an empty list.
            List<Codice.Tree.ParameterDeclaration> parameters = DeclarationRoslynVB.GetParameters(delegateSyntax.ParameterList);
            return new Codice.Tree.DelegateDeclaration(identifier, "Delegate", attributes, leadingComments, trailingComments, locationSpan, text, null, modifiers, parameters);
        }

        #endregion
    }
}
