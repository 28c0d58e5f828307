/*
 * Builds an EnumDeclaration from a Roslyn enum declaration. Besides the common name, span,
 * attributes and comments, it records the underlying type. It also rebuilds the brace-enclosed
 * member text token by token, so the trivia between members is kept.
 */
using System;
using System.Collections.Generic;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal static class EnumDeclarationRoslynCS
    {
        internal static EnumDeclaration Build(SyntaxTree tree, EnumDeclarationSyntax enumSyntax)
        {
            string identifier = enumSyntax.Identifier.ValueText;

            LocationSpan locationSpan = RoslynCommon.GetLocationSpan(
                tree, enumSyntax.FullSpan);

            List<AttributeDeclaration> attributes =
                DeclarationRoslynCS.GetAttributeDeclarationList(enumSyntax.AttributeLists);

            List<string> leadingComments = RoslynCommon.GetLeadingComments(enumSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(enumSyntax);
            string body = enumSyntax.ToFullString();
            string baseType = GetBaseType(enumSyntax);
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(enumSyntax.Modifiers);
            string enumBody = GetBody(enumSyntax);

            return new EnumDeclaration(identifier, CSharpDeclarationsAlias.Enum,
                attributes, leadingComments, trailingComments,
                locationSpan, body,
                baseType, modifiers, enumBody);
        }

        static string GetBaseType(EnumDeclarationSyntax typeSyntax)
        {
            if (typeSyntax.BaseList == null)
                return null;

            // An enum written "enum E : byte" yields "byte". No base list yields null, and more
            // than one base type throws NotSupportedException.
            if (typeSyntax.BaseList.Types.Count == 1)
                return typeSyntax.BaseList.Types[0].ToString();

            throw new NotSupportedException();
        }

        static string GetBody(EnumDeclarationSyntax enumSyntax)
        {
            // ToFullString on the brace tokens keeps their trivia, so the result reproduces the
            // braces and members as written.
            string enumDeclarationBody = enumSyntax.OpenBraceToken.ToFullString();
            enumDeclarationBody += GetEnumMembersText(enumSyntax.Members);

            enumDeclarationBody += enumSyntax.CloseBraceToken.ToFullString();

            return enumDeclarationBody;
        }

        static string GetEnumMembersText(
            SeparatedSyntaxList<EnumMemberDeclarationSyntax> enumMembers)
        {
            string enumMembersBody = string.Empty;

            if (enumMembers.Count == 0)
                return enumMembersBody;

            // Each member is paired with the comma that follows it. The separator count equals the
            // member count when a trailing comma is present and is one less otherwise.
            for (int i = 0; i < enumMembers.SeparatorCount; i++)
            {
                enumMembersBody = enumMembersBody
                    + enumMembers[i].ToFullString() + enumMembers.GetSeparator(i).ToFullString();
            }

            // For "A, B" there are two members and one separator, so the loop emits "A," and this
            // line appends "B". For "A, B," the loop emits both members and nothing is added.
            if (enumMembers.SeparatorCount < enumMembers.Count)
                enumMembersBody += enumMembers.Last().ToFullString();

            return enumMembersBody;
        }
    }
}
