/*
 * Converts properties, indexers and event declarations with accessors into PropertyDeclaration
 * nodes. Build reads the shared parts through the common helpers. GetIdentifier, GetAlias, GetType
 * and GetBody branch on the concrete syntax kind, since each kind exposes its name and body
 * differently.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class PropertyDeclarationRoslynCS
    {
        internal static PropertyDeclaration Build(SyntaxTree tree, BasePropertyDeclarationSyntax propertySyntax)
        {
            string identifier = GetIdentifier(propertySyntax);
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, propertySyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(propertySyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(propertySyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(propertySyntax);
            string fullText = propertySyntax.ToFullString();
            // Example: `public int this[int i] { get; }` gives alias "indexer property",
            // identifier "this" and type "int".
            string alias = GetAlias(propertySyntax);
            string type = GetType(propertySyntax);
            string body = GetBody(propertySyntax);
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(propertySyntax.Modifiers);

            return new PropertyDeclaration(identifier, alias, attributes, leadingComments, trailingComments, span, fullText, type, body, modifiers);
        }

        static string GetAlias(BasePropertyDeclarationSyntax propertySyntax)
        {
            if (propertySyntax is EventDeclarationSyntax)
                return "event property";

            if (propertySyntax is IndexerDeclarationSyntax)
                return "indexer property";

            return "property";
        }

        static string GetIdentifier(BasePropertyDeclarationSyntax propertySyntax)
        {
            if (propertySyntax is PropertyDeclarationSyntax)
                return (propertySyntax as PropertyDeclarationSyntax).Identifier.ValueText;
            if (propertySyntax is EventDeclarationSyntax)
                return (propertySyntax as EventDeclarationSyntax).Identifier.ValueText;
            // Indexers have no name token, so the `this` keyword text serves as identifier, and
            // every indexer in a type gets the identifier "this".
            if (propertySyntax is IndexerDeclarationSyntax)
                return (propertySyntax as IndexerDeclarationSyntax).ThisKeyword.ValueText;

            // Any other subtype of BasePropertyDeclarationSyntax is rejected.
            throw new NotSupportedException("Subtype of property not supported.");
        }

        static string GetType(BasePropertyDeclarationSyntax propertySyntax)
        {
            // Predefined types such as `int` are returned as written; any other type text also has
            // trailing whitespace trimmed.
            if (propertySyntax.Type is PredefinedTypeSyntax)
            {
                return propertySyntax.Type.ToString();
            }
            else return propertySyntax.Type.ToString().TrimEnd();
        }

        static string GetBody(BasePropertyDeclarationSyntax propertySyntax)
        {
            // An accessor list such as `{ get; set; }` takes priority. Otherwise an
            // expression-bodied property or indexer (`=> value`) supplies its arrow clause with
            // trivia, and any other case yields null.
            if (propertySyntax.AccessorList != null)
                return propertySyntax.AccessorList.ToFullString();

            if (propertySyntax is PropertyDeclarationSyntax)
                return (propertySyntax as PropertyDeclarationSyntax).ExpressionBody.ToFullString();

            if (propertySyntax is IndexerDeclarationSyntax)
                return (propertySyntax as IndexerDeclarationSyntax).ExpressionBody.ToFullString();

            return null;
        }
    }
}
