/*
 * Shared helpers that the Visual Basic declaration builders call to turn Roslyn syntax pieces into
 * plain strings and tree objects. They cover attribute lists, modifier keywords, parameters, the
 * text of As clauses, the trivia after a block's opening statement and the full text of member
 * statements. Each helper reads only the syntax passed to it and keeps no state. So a builder can
 * call any of them in any order.
 */
using System.Collections.Generic;
using System.Text;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class DeclarationRoslynVB
    {
        #region Visual Basic Syntax

        /// <summary>
        /// Builds one AttributeDeclaration for each attribute list, in source order. An empty
        /// syntax list gives an empty list, not null.
        /// </summary>
        internal static List<AttributeDeclaration> GetAttributeDeclarationList(
            SyntaxList<AttributeListSyntax> syntaxList)
        {
            List<AttributeDeclaration> list = new List<AttributeDeclaration>();
            foreach (AttributeListSyntax syntax in syntaxList)
            {
                list.Add(DoGetAttributeDeclaration(syntax));
            }

            return list;
        }

        /// <summary>
        /// Uses each token's ValueText, so a declaration written as Public Shared yields the
        /// entries Public and Shared.
        /// </summary>
        internal static List<string> GetModifiers(
            SyntaxTokenList Modifiers)
        {
            List<string> result = new List<string>();
            foreach (var modifier in Modifiers)
            {
                result.Add(modifier.ValueText);
            }

            return result;
        }


        /// <summary>
        /// A declaration with no parentheses has no parameter list, so callers get an empty list
        /// rather than null.
        /// </summary>
        internal static List<Codice.Tree.ParameterDeclaration> GetParameters(
            ParameterListSyntax parametersSyntax)
        {
            List<Codice.Tree.ParameterDeclaration> declarations = new List<Codice.Tree.ParameterDeclaration>();
            if (parametersSyntax == null)
                return declarations;

            foreach (var node in parametersSyntax.Parameters)
            {
                // Each parameter keeps its declared type text. A parameter with no As clause gets
                // a null type from GetType.
                string identifier = ((SyntaxNode)node.Identifier).ToString();
                string type = DeclarationRoslynVB.GetType(node.AsClause);

                declarations.Add(new Codice.Tree.ParameterDeclaration(type, identifier));
            }
            return declarations;
        }

        /// <summary>
        /// Returns the trimmed type text of an As clause. It returns null when there is no clause
        /// or when the clause is neither of the two handled kinds.
        /// </summary>
        internal static string GetType(AsClauseSyntax asClause)
        {
            if (asClause != null)
            {
                if (asClause is SimpleAsClauseSyntax)
                    return (asClause as SimpleAsClauseSyntax).Type.ToString().Trim();
                // For As New the whole New expression is returned, so Dim x As New List(Of
                // Integer) gives the type New List(Of Integer).
                if (asClause is AsNewClauseSyntax)
                    return (asClause as AsNewClauseSyntax).NewExpression.ToString().Trim();
            }

            return null;
        }

        /// <summary>
        /// Returns the text between the end of the statement's span and the end of its full span.
        /// This is the statement's trailing trivia, such as the line break after Enum Color. Block
        /// bodies use it so that their text starts right after the opening statement.
        /// </summary>
        internal static string GetBeginTerminator(DeclarationStatementSyntax syntaxNode)
        {
            string text = ((SyntaxNode)syntaxNode).SyntaxTree.ToString();

            int start = ((SyntaxNode)syntaxNode).Span.End;
            int length = ((SyntaxNode)syntaxNode).FullSpan.End - start;
            return text.Substring(start, length);
        }

        /// <summary>
        /// Joins the full text of every statement, including its trivia. The result reproduces the
        /// original source of the members exactly, whitespace included.
        /// </summary>
        internal static string GetStatementsText<TNode>(
            SyntaxList<TNode> statementList)
            where TNode : SyntaxNode
        {
            StringBuilder result = new StringBuilder();
            foreach (var statement in statementList)
            {
                result.Append((statement as StatementSyntax).ToFullString());
            }
            return result.ToString();
        }

        /// <summary>
        /// The node is built from the list's full text. Each attribute in the list is then added to
        /// it in order.
        /// </summary>
        internal static AttributeDeclaration DoGetAttributeDeclaration(AttributeListSyntax attributeSyntax)
        {
            AttributeDeclaration node = new AttributeDeclaration(attributeSyntax.ToFullString());

            foreach (AttributeSyntax attribute in attributeSyntax.Attributes)
            {
                node.AddAttribute(GetAttribute(attribute));
            }

            return node;
        }

        static AttributeDeclaration.Attribute GetAttribute(AttributeSyntax attribute)
        {
            string name = ((SyntaxNode)attribute.Name).ToString();
            // An attribute written without parentheses gets null arguments. One written with empty
            // parentheses gets an empty list instead.
            if (attribute.ArgumentList == null)
                return new AttributeDeclaration.Attribute(name, null);

            List<string> arguments = new List<string>();

            foreach (ArgumentSyntax argument in attribute.ArgumentList.Arguments)
            {
                arguments.Add(((SyntaxNode)argument).ToString());
            }

            return new Codice.Tree.AttributeDeclaration.Attribute(name, arguments);
        }

        #endregion
    }
}
