/*
 * Converts a field or event-field declaration into one FieldDeclaration node. Build collects span,
 * attributes, comments and modifiers through the shared helpers. It reads the declared type once
 * and each declarator's name and initializer. It then builds the node identifier by joining all
 * declarator names, so a statement that declares several variables becomes a single node.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System;
using System.Text;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static partial class FieldDeclarationRoslynCS
    {
        /// <summary>
        /// Goes between declarator names in the joined identifier, and its length is also used to
        /// cut the trailing copy.
        /// </summary>
        const string SEPARATOR = ", ";

        internal static FieldDeclaration Build(SyntaxTree tree, BaseFieldDeclarationSyntax fieldSyntax)
        {
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, fieldSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(fieldSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(fieldSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(fieldSyntax);
            string fullText = fieldSyntax.ToFullString();
            string alias = GetAlias(fieldSyntax);
            // The type is read once for the whole statement, since every declarator in it shares
            // that type.
            string type = GetVariableList(fieldSyntax).Type.ToString();
            List<VariableDeclaration> variables = GetVariables(fieldSyntax);
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(fieldSyntax.Modifiers);
            // Build the node identifier by ourselves using all variables names.
            string identifier = GetConcatenatedVariables(variables);
            // Example: `int a, b = 2;` yields type "int", variables a (value null) and b (value
            // "2"), identifier "a, b" and alias "field".
            return new FieldDeclaration(identifier, alias, attributes, leadingComments, trailingComments, span, fullText, type, variables, modifiers);
        }

        static string GetAlias(BaseFieldDeclarationSyntax entity)
        {
            // Event fields such as `event EventHandler Changed;` get the alias "event", and every
            // other field gets "field".
            return entity is EventFieldDeclarationSyntax ?
                "event" :
                "field";
        }

        static List<VariableDeclaration> GetVariables(BaseFieldDeclarationSyntax entity)
        {
            VariableDeclarationSyntax variableList = GetVariableList(entity);

            List<VariableDeclaration> variables = new List<VariableDeclaration>();
            foreach (VariableDeclaratorSyntax variableDeclaration in variableList.Variables)
            {
                string identifier = variableDeclaration.Identifier.ValueText;
                string value = GetValue(variableDeclaration.Initializer);

                variables.Add(new VariableDeclaration(identifier, value));
            }
            return variables;
        }

        static VariableDeclarationSyntax GetVariableList(BaseFieldDeclarationSyntax entity)
        {
            return entity.Declaration;
        }

        static string GetValue(EqualsValueClauseSyntax equalsValueClauseSyntax)
        {
            // A declarator without `= value` has no initializer clause, so its value is null
            // rather than an empty string.
            if (equalsValueClauseSyntax == null)
                return null;

            return equalsValueClauseSyntax.Value.ToString();
        }

        static string GetConcatenatedVariables(List<VariableDeclaration> variables)
        {
            StringBuilder concatenatedVariables = new StringBuilder();
            foreach (VariableDeclaration variable in variables)
            {
                concatenatedVariables.Append(variable.Identifier + SEPARATOR);
            }
            // Each name was appended with the separator after it, so removing that length from the
            // end leaves "a, b" instead of "a, b, ".
            concatenatedVariables.Remove(concatenatedVariables.Length - SEPARATOR.Length, SEPARATOR.Length);
            return concatenatedVariables.ToString();
        }
    }
}
