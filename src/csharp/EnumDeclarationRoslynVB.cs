/*
 * Builds a tree node for a Visual Basic Enum block from its name, location, attributes, comments,
 * modifiers, optional underlying type and full text. It also keeps the body as a separate string.
 * The body is put together from three pieces in source order, so that it covers everything after
 * the opening Enum statement up to and including End Enum.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class EnumDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.EnumDeclaration Build(
            SyntaxTree tree,
            EnumBlockSyntax enumSyntax)
        {
            string identifier = enumSyntax.EnumStatement.Identifier.ValueText;
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, enumSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynVB.GetAttributeDeclarationList(enumSyntax.EnumStatement.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(enumSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(enumSyntax);
            string text = enumSyntax.ToFullString();
            // Without an As clause, as in Enum Color, the underlying type is null.
            string underlyingType = DeclarationRoslynVB.GetType(enumSyntax.EnumStatement.UnderlyingType);
            List<string> modifiers = DeclarationRoslynVB.GetModifiers(enumSyntax.EnumStatement.Modifiers);
            string body = GetBody(enumSyntax);
            return new Codice.Tree.EnumDeclaration(identifier, "Enum", attributes, leadingComments, trailingComments, locationSpan, text, underlyingType, modifiers, body);
        }

        /// <summary>
        /// The body is the trivia after the Enum line, then every member with its trivia, then End
        /// Enum with its trivia. Because the three pieces are joined in this order, the body
        /// matches the source text after the opening statement. Changing the order would scramble
        /// that text.
        /// </summary>
        private static string GetBody(EnumBlockSyntax enumSyntax)
        {
            string text = DeclarationRoslynVB.GetBeginTerminator(enumSyntax.EnumStatement);
            text += DeclarationRoslynVB.GetStatementsText<StatementSyntax>(enumSyntax.Members);
            text += ((SyntaxNode)enumSyntax.EndEnumStatement).ToFullString();
            return text;
        }

        #endregion
    }
}
