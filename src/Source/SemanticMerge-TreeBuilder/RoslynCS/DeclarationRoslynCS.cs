/*
 * Shared helpers that convert Roslyn syntax pieces (attribute lists, modifier tokens, parameter
 * lists) into the plain strings and declaration objects that the tree builders store. Each helper
 * walks its syntax list in source order and returns a new list, so an empty syntax list yields an
 * empty result.
 */
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal static class DeclarationRoslynCS
    {
        /// <summary>
        /// Returns one AttributeDeclaration per bracketed list, so "[A][B]" gives two entries while
        /// "[A, B]" gives one entry holding two attributes.
        /// </summary>
        internal static List<AttributeDeclaration> GetAttributeDeclarationList(SyntaxList<AttributeListSyntax> syntaxList)
        {
            List<AttributeDeclaration> attributeDeclarations = new
                List<AttributeDeclaration>();

            foreach (AttributeListSyntax attributeSyntax in syntaxList)
                attributeDeclarations.Add(DoGetAttributeDeclaration(attributeSyntax));

            return attributeDeclarations;
        }

        internal static List<string> GetModifiers(SyntaxTokenList Modifiers)
        {
            List<string> modifiers=new List<string>();
            // ValueText drops trivia, so "public static" yields "public" and "static".
            foreach (SyntaxToken token in Modifiers)
                modifiers.Add(token.ValueText);

            return modifiers;
        }

        /// <summary>
        /// Takes BaseParameterListSyntax so that both parenthesized and bracketed parameter lists
        /// can be read.
        /// </summary>
        internal static List<ParameterDeclaration> GetParameters(BaseParameterListSyntax parametersSyntax)
        {
            List<ParameterDeclaration> parameters = new List<ParameterDeclaration>();

            foreach (ParameterSyntax parameterSyntax in parametersSyntax.Parameters)
            {
                string paramName = parameterSyntax.Identifier.ValueText;
                string paramType = null;
                // A parameter whose syntax has no type keeps a null type rather than an empty
                // string.
                if (parameterSyntax.Type != null)
                    paramType = parameterSyntax.Type.ToString().Trim();

                parameters.Add(new ParameterDeclaration(paramType, paramName));
            }

            return parameters;
        }

        internal static AttributeDeclaration DoGetAttributeDeclaration(AttributeListSyntax attributeSyntax)
        {
            // The declaration keeps the full text of the list, trivia included, alongside the
            // parsed attributes.
            AttributeDeclaration attributeDeclaration = new AttributeDeclaration(attributeSyntax.ToFullString());

            foreach (AttributeSyntax attribute in attributeSyntax.Attributes)
                attributeDeclaration.AddAttribute(GetAttribute(attribute));

            return attributeDeclaration;
        }

        internal static AttributeDeclaration.Attribute GetAttribute(AttributeSyntax attribute)
        {
            string identifier = attribute.Name.ToString();

            // No argument list gives null parameters, while empty parentheses give an empty list.
            // "[Obsolete]" yields null, "[Obsolete()]" yields an empty list, and a call with two
            // arguments yields both argument texts as written.
            if (attribute.ArgumentList == null)
                return new AttributeDeclaration.Attribute(identifier, null);

            List<string> parameters = new List<string>();

            foreach (AttributeArgumentSyntax attributeArgument in attribute.ArgumentList.Arguments)
                parameters.Add(attributeArgument.ToString());

            return new AttributeDeclaration.Attribute(identifier, parameters);
        }
    }
}
