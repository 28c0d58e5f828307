/*
 * Turns a C# extern alias directive into an ExternDeclaration node, taking its location span,
 * comments and full text from the Roslyn syntax and using the alias name as identifier.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class ExternDeclarationRoslynCS
    {
        internal static ExternDeclaration Build(SyntaxTree tree, ExternAliasDirectiveSyntax externSyntax)
        {
            string identifier = externSyntax.Identifier.ToString();
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, externSyntax.FullSpan);
            // Extern alias directives carry no attribute lists in C#, so the node gets null rather
            // than an empty list.
            List<AttributeDeclaration> attributeDeclarations = null;
            List<string> leadingComments = RoslynCommon.GetLeadingComments(externSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(externSyntax);
            string fullText = externSyntax.ToFullString();

            return new ExternDeclaration(identifier, "extern", attributeDeclarations, leadingComments, trailingComments, span, fullText);
        }
    }
}
