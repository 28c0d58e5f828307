/*
 * Builds tree nodes for Visual Basic field declarations and event statements, from their location,
 * attributes, comments, modifiers, type and full text. For a field, every declared name becomes a
 * VariableDeclaration with its initializer text. The node's identifier is those names joined with
 * a comma and a space. An event node has no variables and is named after the event itself.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Codice.CM.SemanticMerge;

using Codice.Tree;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace Codice.CM.SemanticMerge
{
    internal class FieldDeclarationRoslynVB
    {
        #region Visual Basic Syntax

        internal static Codice.Tree.FieldDeclaration Build(
           SyntaxTree tree,
           FieldDeclarationSyntax fieldSyntax)
        {
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, fieldSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynVB.GetAttributeDeclarationList(fieldSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(fieldSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(fieldSyntax);
            string text = fieldSyntax.ToFullString();
            // The type comes from the first declarator only. So Dim a As Integer, b As String is
            // recorded with type Integer, while both a and b still appear as variables.
            string type = DeclarationRoslynVB.GetType(fieldSyntax.Declarators[0].AsClause);
            List<VariableDeclaration> variables = GetVariables(fieldSyntax);
            List<string> modifiers = DeclarationRoslynVB.GetModifiers(fieldSyntax.Modifiers);
            // The identifier lists every variable, so Dim a, b As Integer is named a, b.
            string identifier = GetConcatenatedVariables(variables);
            return new Codice.Tree.FieldDeclaration(identifier, "Field", attributes, leadingComments, trailingComments, locationSpan, text, type, variables, modifiers);
        }

        internal static Codice.Tree.FieldDeclaration Build(
            SyntaxTree tree,
            EventStatementSyntax eventStatementSyntax)
        {
            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(tree, eventStatementSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynVB.GetAttributeDeclarationList(eventStatementSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(eventStatementSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(eventStatementSyntax);
            string text = eventStatementSyntax.ToFullString();
            string type = DeclarationRoslynVB.GetType(eventStatementSyntax.AsClause);
            // Events are recorded as fields of kind Event that carry no variable list.
            List<VariableDeclaration> variables = null;
            List<string> modifiers = DeclarationRoslynVB.GetModifiers(eventStatementSyntax.Modifiers);
            string identifier = eventStatementSyntax.Identifier.ValueText;
            return new Codice.Tree.FieldDeclaration(identifier, "Event", attributes, leadingComments, trailingComments, locationSpan, text, type, variables, modifiers);
        }

        /// <summary>
        /// Walks each declarator and then each name in it. Every name in one declarator shares that
        /// declarator's initializer, so Dim x, y As Integer gives x and y, both with a null value.
        /// </summary>
        private static List<VariableDeclaration> GetVariables(FieldDeclarationSyntax entity)
        {
            List<VariableDeclaration> variables = new List<VariableDeclaration>();
            foreach (var declarator in entity.Declarators)
            {
                string value = GetValue(declarator.Initializer);

                foreach (var name in declarator.Names)
                    variables.Add(new Codice.Tree.VariableDeclaration(name.Identifier.ValueText, value));
            }
            return variables;
        }

        /// <summary>
        /// A declarator without = has no initializer and gives a null value. Otherwise the result
        /// is the expression text, such as 5 for Dim x = 5.
        /// </summary>
        private static string GetValue(EqualsValueSyntax equalsValueSyntax)
        {
            if (equalsValueSyntax == null)
                return null;

            return equalsValueSyntax.Value.ToString();
        }

        private const string SEPARATOR = ", ";
        private static string GetConcatenatedVariables(List<VariableDeclaration> variables)
        {
            StringBuilder result = new StringBuilder();

            foreach (var variable in variables)
            {
                result.Append(variable.Identifier + SEPARATOR);
            }

            // Removes the last separator, so the text a, b, followed by the separator becomes a,
            // b.
            result.Remove(result.Length - SEPARATOR.Length, SEPARATOR.Length);

            return result.ToString();
        }

        #endregion
    }
}
