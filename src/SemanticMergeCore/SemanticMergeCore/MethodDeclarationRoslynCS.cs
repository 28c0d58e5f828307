/*
 * Converts Roslyn method-like declarations into MethodDeclaration nodes. Build dispatches on the
 * concrete syntax type to one builder per kind: regular methods, destructors, constructors,
 * operators and conversion operators. Each builder gathers span, attributes, comments, modifiers
 * and parameters through the shared RoslynCommon and DeclarationRoslynCS helpers. Each takes the
 * body block's full text, or null when there is no block, and fills in only what its kind has,
 * such as a return type or a constructor initializer. The alias string passed to the node records
 * the kind.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    static class MethodDeclarationRoslynCS
    {
        internal static MethodDeclaration Build(SyntaxTree tree, BaseMethodDeclarationSyntax methodSyntax)
        {
            // Each check matches one concrete syntax kind; any other subtype of
            // BaseMethodDeclarationSyntax reaches the NotSupportedException at the end.
            if (methodSyntax is MethodDeclarationSyntax)
                return GetRegularMethodNode(tree, methodSyntax as MethodDeclarationSyntax);

            if (methodSyntax is DestructorDeclarationSyntax)
                return GetDestructorNode(tree, methodSyntax as DestructorDeclarationSyntax);

            if (methodSyntax is ConstructorDeclarationSyntax)
                return GetConstructorNode(tree, methodSyntax as ConstructorDeclarationSyntax);

            if (methodSyntax is OperatorDeclarationSyntax)
                return GetOperatorNode(tree, methodSyntax as OperatorDeclarationSyntax);

            if (methodSyntax is ConversionOperatorDeclarationSyntax)
                return GetConversionOperatorNode(tree, methodSyntax as ConversionOperatorDeclarationSyntax);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Regular methods are the only kind here that also pass the start and end of the span
        /// without trivia, through the longer MethodDeclaration constructor.
        /// </summary>
        static MethodDeclaration GetRegularMethodNode(SyntaxTree tree, MethodDeclarationSyntax methodSyntax)
        {
            string identifier = methodSyntax.Identifier.ValueText;
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, methodSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(methodSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodSyntax);
            string fullText = methodSyntax.ToFullString();
            string returnType = methodSyntax.ReturnType.ToString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(methodSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(methodSyntax.ParameterList);
            // Body is only a block; methods with an expression body (`=> x`) or with no body at
            // all, such as abstract ones, get a null body.
            string body = methodSyntax.Body != null ? methodSyntax.Body.ToFullString() : null;
            // Only constructors have an initializer, so it is null here.
            string constructorInitializer = null;
            // Span excludes leading and trailing trivia, unlike the FullSpan used for the location
            // span.
            int startPosition = methodSyntax.Span.Start;
            int endPosition = methodSyntax.Span.End;

            return new MethodDeclaration(
                identifier,
                "method",
                attributes,
                leadingComments,
                trailingComments,
                span,
                fullText,
                returnType,
                modifiers,
                parameters,
                constructorInitializer,
                body,
                startPosition,
                endPosition);
        }

        /// <summary>
        /// Constructors have no return type, so returnType stays null, and their initializer text
        /// such as `: base(x)` is kept instead.
        /// </summary>
        static MethodDeclaration GetConstructorNode(SyntaxTree tree, ConstructorDeclarationSyntax methodSyntax)
        {
            string identifier = methodSyntax.Identifier.ValueText;
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, methodSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(methodSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodSyntax);
            string fullText = methodSyntax.ToFullString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(methodSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(methodSyntax.ParameterList);
            string body = methodSyntax.Body != null ? methodSyntax.Body.ToFullString() : null;
            string constructorInitializer = null;
            // Only CR LF pairs are removed, so `: base(x)` followed by a Windows line break
            // becomes ": base(x)"; a lone LF would remain in the text.
            if (methodSyntax.Initializer != null) constructorInitializer = methodSyntax.Initializer.ToFullString().Replace("\r\n", "");
            string returnType = null;

            return new MethodDeclaration(
                identifier,
                "constructor",
                attributes,
                leadingComments,
                trailingComments,
                span,
                fullText,
                returnType,
                modifiers,
                parameters,
                constructorInitializer,
                body);
        }

        /// <summary>
        /// Destructors get the identifier token's text, the class name after the tilde, with a null
        /// return type and a null initializer.
        /// </summary>
        static MethodDeclaration GetDestructorNode(SyntaxTree tree, DestructorDeclarationSyntax methodSyntax)
        {
            string identifier = methodSyntax.Identifier.ValueText;
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, methodSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(methodSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodSyntax);
            string fullText = methodSyntax.ToFullString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(methodSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(methodSyntax.ParameterList);
            string body = methodSyntax.Body != null ? methodSyntax.Body.ToFullString() : null;
            string constructorInitializer = null;
            string returnType = null;

            return new MethodDeclaration(
                identifier,
                "destructor",
                attributes,
                leadingComments,
                trailingComments,
                span,
                fullText,
                returnType,
                modifiers,
                parameters,
                constructorInitializer,
                body);
        }

        /// <summary>
        /// Operators keep their declared return type, and their identifier comes from
        /// GetOperatorNodeIdentifier instead of a name token.
        /// </summary>
        static MethodDeclaration GetOperatorNode(SyntaxTree tree, OperatorDeclarationSyntax methodSyntax)
        {
            string identifier = GetOperatorNodeIdentifier(methodSyntax);
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, methodSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(methodSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodSyntax);
            string fullText = methodSyntax.ToFullString();
            string returnType = methodSyntax.ReturnType.ToString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(methodSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(methodSyntax.ParameterList);
            string body = methodSyntax.Body != null ? methodSyntax.Body.ToFullString() : null;
            string constructorInitializer = null;

            return new MethodDeclaration(
                identifier,
                "operator",
                attributes,
                leadingComments,
                trailingComments,
                span,
                fullText,
                returnType,
                modifiers,
                parameters,
                constructorInitializer,
                body);
        }

        /// <summary>
        /// The keyword is read with its trailing trivia and the operator token without it, so
        /// `operator +` gives "operator +" while `operator+` gives "operator+". Overloads of
        /// different operators therefore get different identifiers.
        /// </summary>
        static string GetOperatorNodeIdentifier(OperatorDeclarationSyntax methodSyntax)
        {
            return methodSyntax.OperatorKeyword.ToFullString() + methodSyntax.OperatorToken.ValueText;
        }

        static MethodDeclaration GetConversionOperatorNode(SyntaxTree tree, ConversionOperatorDeclarationSyntax methodSyntax)
        {
            // Conversion operators get an empty identifier. The target type is stored as the
            // return type, for example "int" for `implicit operator int(Foo f)`.
            string identifier = "";
            LocationSpan span = RoslynCommon.GetLocationSpan(tree, methodSyntax.FullSpan);
            List<AttributeDeclaration> attributes = DeclarationRoslynCS.GetAttributeDeclarationList(methodSyntax.AttributeLists);
            List<string> leadingComments = RoslynCommon.GetLeadingComments(methodSyntax);
            List<string> trailingComments = RoslynCommon.GetTrailingComments(methodSyntax);
            string fullText = methodSyntax.ToFullString();
            string returnType = methodSyntax.Type.ToString();
            List<string> modifiers = DeclarationRoslynCS.GetModifiers(methodSyntax.Modifiers);
            List<ParameterDeclaration> parameters = DeclarationRoslynCS.GetParameters(methodSyntax.ParameterList);
            string body = methodSyntax.Body != null ? methodSyntax.Body.ToFullString() : null;
            string constructorInitializer = null;

            return new MethodDeclaration(
                identifier,
                "conversion operator",
                attributes,
                leadingComments,
                trailingComments,
                span,
                fullText,
                returnType,
                modifiers,
                parameters,
                constructorInitializer,
                body);
        }
    }
}
