/*
 * Builds a DelegateDeclaration from a Roslyn delegate declaration. It gathers the name, span,
 * attributes, comments, full text, return type, modifiers and parameters through the shared
 * RoslynCommon and DeclarationRoslynCS helpers.
 */
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class DelegateDeclarationRoslynCS
    {
        internal static DelegateDeclaration Build(SyntaxTree tree, DelegateDeclarationSyntax delegateSyntax)
        {
            string identifier = delegateSyntax.Identifier.ValueText;

            // FullSpan includes leading and trailing trivia, so the span and the body cover the
            // comments and whitespace attached to the delegate.
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, delegateSyntax.FullSpan);

            List<AttributeDeclaration> attributes =
                DeclarationRoslynCS.GetAttributeDeclarationList(delegateSyntax.AttributeLists);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(delegateSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(delegateSyntax);
            string body = delegateSyntax.ToFullString();

            // ToString on the type omits trivia, giving text such as "Task<int>" without
            // surrounding whitespace.
            string returnType = delegateSyntax.ReturnType.ToString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(delegateSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(delegateSyntax.ParameterList);

            return new DelegateDeclaration(identifier, CSharpDeclarationsAlias.Delegate,
                attributes, leadingComments, trailingComments,
                locationSpan, body,
                returnType, modifiers, parameters);
        }
    }
}
