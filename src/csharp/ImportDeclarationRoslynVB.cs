/*
 * Builds a tree node for a Visual Basic Imports statement. The node keeps the statement's
 * location, comments and full text, and is named after all of its clauses. Imports statements
 * carry no attributes, so that slot is null.
 */
using System.Collections.Generic;
using System.Text;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal static class ImportDeclarationRoslynVB
    {
        private const string SEPARATOR = ", ";
        #region Visual Basic

        internal static Codice.Tree.UsingDeclaration Build(
            SyntaxTree tree,
            ImportsStatementSyntax importSyntax)
        {
            // Several clauses in one statement are joined with a comma and a space, so Imports
            // System, System.Text is named System, System.Text.
            string identifier = GetConcatenatedImports(importSyntax.ImportsClauses);
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, importSyntax.FullSpan);
            List<AttributeDeclaration> attributes = null;
            List<string> leadingComments = RoslynCommon.GetLeadingComments(importSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(importSyntax);
            string text = importSyntax.ToFullString();
            return new Codice.Tree.UsingDeclaration(identifier, "Imports", attributes, leadingComments, trailingComments,
                locationSpan, text);
        }

        /// <summary>
        /// Appends each clause's text followed by the separator, then removes the final separator.
        /// </summary>
        private static string GetConcatenatedImports(SeparatedSyntaxList<ImportsClauseSyntax> separatedSyntaxList)
        {
            StringBuilder result = new StringBuilder();
            foreach (var import in separatedSyntaxList)
            {
                result.Append(((SyntaxNode)import).ToString() + SEPARATOR);
            }

            result.Remove(result.Length - SEPARATOR.Length, SEPARATOR.Length);

            return result.ToString();
        }

        #endregion
    }
}
