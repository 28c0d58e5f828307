/*
 * Converts block and file-scoped namespace declarations into NamespaceDeclaration nodes. Instead
 * of one full text, each node stores a header and a footer. The header is the declaration's text
 * up to where its members begin, and the footer is the text that closes it. Namespaces get null
 * attributes, and the identifier is taken from the name syntax.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static class NamespaceDeclarationRoslynCS
    {
        internal static NamespaceDeclaration Build(
            SyntaxTree tree,
            BaseNamespaceDeclarationSyntax namespaceSyntax)
        {
            if (namespaceSyntax is NamespaceDeclarationSyntax)
                return GetRegularNamespaceNode(tree, namespaceSyntax as NamespaceDeclarationSyntax);

            if (namespaceSyntax is FileScopedNamespaceDeclarationSyntax)
                return GetFileScopedNamespaceNode(tree, namespaceSyntax as FileScopedNamespaceDeclarationSyntax);

            throw new NotSupportedException();
        }

        static NamespaceDeclaration GetRegularNamespaceNode(
            SyntaxTree tree,
            NamespaceDeclarationSyntax namespaceSyntax)
        {
            string identifier = GetNamespaceIdentifier(namespaceSyntax.Name);
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, namespaceSyntax.FullSpan);
            List<AttributeDeclaration> attributes = null;
            List<string> leadingComments = RoslynCommon.GetLeadingComments(namespaceSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(namespaceSyntax);

            // The header text is taken up to the start of the opening brace's full span, and the
            // brace with its trivia is appended when the node is built.
            string header = RoslynCommon.GetHeaderFromContainerNode(namespaceSyntax, namespaceSyntax.OpenBraceToken.FullSpan.Start);
            string openToken = namespaceSyntax.OpenBraceToken.ToFullString();

            // The footer is the closing brace plus the optional trailing semicolon, each with its
            // trivia.
            string footer = namespaceSyntax.CloseBraceToken.ToFullString() + namespaceSyntax.SemicolonToken.ToFullString();

            return new NamespaceDeclaration(
                identifier,
                "namespace",
                attributes,
                leadingComments,
                trailingComments,
                span,
                header + openToken,
                footer);
        }

        static NamespaceDeclaration GetFileScopedNamespaceNode(
            SyntaxTree tree,
            FileScopedNamespaceDeclarationSyntax namespaceSyntax)
        {
            string identifier = GetNamespaceIdentifier(namespaceSyntax.Name);
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, namespaceSyntax.FullSpan);
            List<AttributeDeclaration> attributes = null;
            List<string> leadingComments = RoslynCommon.GetLeadingComments(namespaceSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(namespaceSyntax);

            // A file-scoped namespace ends at its semicolon, so the semicolon with its trivia goes
            // into the header, and the footer is empty because no token closes the scope.
            string header = RoslynCommon.GetHeaderFromContainerNode(namespaceSyntax, namespaceSyntax.SemicolonToken.FullSpan.Start) + namespaceSyntax.SemicolonToken.ToFullString();

            return new NamespaceDeclaration(
                identifier,
                "file-scoped namespace",
                attributes,
                leadingComments,
                trailingComments,
                span,
                header,
                string.Empty);
        }

        static string GetNamespaceIdentifier(NameSyntax name)
        {
            // Keeps the text before the first '/', drops every CR and LF and trims both ends; line
            // breaks inside a name written over several lines are removed, but spaces between its
            // parts are not.
            return name.ToString().
                Split('/')[0].
                Replace("\r", "").
                Replace("\n", "").
                Trim();
        }
    }
}
