/*
 * Creates a copy of a parsed declaration node with the same concrete class as the original. Clone
 * delegates to GetDeclaration, which tests the runtime type against a fixed list of declaration
 * classes and calls that class's constructor with the original's property values. Clone then
 * copies Id, FileName and FileIdentifier, which none of those constructor calls pass. Only the
 * node's own values are carried over; nothing here walks or copies child declarations.
 */
using System;

namespace Codice.Tree
{
    public static class DeclarationCloner
    {
        /// <summary>
        /// Precondition: declaration must not be null. For null input GetDeclaration returns null,
        /// and the assignment to the Id of that null result then throws NullReferenceException.
        /// </summary>
        public static Declaration Clone(Declaration declaration)
        {
            Declaration clonedDeclaration = GetDeclaration(declaration);
            // These three values are set after construction because none of the constructor calls
            // below receive them. Without these lines the clone would keep whatever values its
            // constructor leaves there.
            clonedDeclaration.Id = declaration.Id;
            clonedDeclaration.FileName = declaration.FileName;
            clonedDeclaration.FileIdentifier = declaration.FileIdentifier;

            return clonedDeclaration;
        }

        /// <summary>
        /// The first branch whose `is` test matches wins. Because `is` also matches derived
        /// classes, a class derived from one tested here must be tested before its base, or it is
        /// cloned as the base class and loses its extra members. Any class not listed falls through
        /// to the plain Declaration branch near the end.
        /// </summary>
        private static Declaration GetDeclaration(Declaration declaration)
        {
            Declaration result;

            if (declaration is UsingDeclaration)
            {
                // A using declaration carries only the common members: Identifier, Alias,
                // attributes, both comment lists, span, Text and the two offsets, passed in the
                // same order most branches use.
                result = new UsingDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations,
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is TypeDeclaration)
            {
                // The `as` cast cannot yield null here because the `is` test just succeeded. It
                // only gives access to the members specific to type declarations.
                var overriden = declaration as TypeDeclaration;
                // Besides the common members, a type declaration passes EndText, Modifiers and
                // Inheritance. In this constructor EndText sits between Text and Modifiers.
                result = new TypeDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.EndText,
                    overriden.Modifiers, 
                    overriden.Inheritance, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is EnumDeclaration)
            {
                var overriden = declaration as EnumDeclaration;
                // Enum declarations add their Type, Modifiers and Body to the common members.
                result = new EnumDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.Type, 
                    overriden.Modifiers, 
                    overriden.Body, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is PropertyDeclaration)
            {
                var overriden = declaration as PropertyDeclaration;
                // Property declarations pass Type, Body and Modifiers in that order. The field
                // branch instead puts Modifiers last, after Variables.
                result = new PropertyDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan,
                    declaration.Text, 
                    overriden.Type,
                    overriden.Body,
                    overriden.Modifiers,
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is OptionDeclaration)
            {
                // Option declarations take exactly the common member set. So do the extern, global
                // and incomplete branches below, in the same order as the using branch.
                result = new OptionDeclaration(
                    declaration.Identifier,
                    declaration.Alias,
                    declaration.AttributeDeclarations,
                    declaration.LeadingComments,
                    declaration.TrailingComments,
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is NamespaceDeclaration)
            {
                var overridden = declaration as NamespaceDeclaration;
                // Namespace declarations add only EndText to the common members.
                result = new NamespaceDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overridden.EndText,
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is MethodDeclaration)
            {
                var overriden = declaration as MethodDeclaration;
                // Method declarations add ReturnType, Modifiers, Parameters, Initializer and Body,
                // making fourteen arguments, the most of any branch.
                result = new MethodDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.ReturnType, 
                    overriden.Modifiers, 
                    overriden.Parameters, 
                    overriden.Initializer, 
                    overriden.Body, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is FieldDeclaration)
            {
                var overriden = declaration as FieldDeclaration;
                // Field declarations add Type, Variables and Modifiers.
                result = new FieldDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.Type, 
                    overriden.Variables, 
                    overriden.Modifiers, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is DelegateDeclaration)
            {
                var overriden = declaration as DelegateDeclaration;
                // Delegate declarations pass the same extra members as the method branch, minus
                // Initializer and Body.
                result = new DelegateDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.ReturnType,
                    overriden.Modifiers, 
                    overriden.Parameters, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is ExternDeclaration)
            {
                result = new ExternDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments,
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset,
                    declaration.EndOffset);
            }
            else if (declaration is GlobalDeclaration)
            {
                result = new GlobalDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset,
                    declaration.EndOffset);
            }
            else if (declaration is IncompleteDeclaration)
            {
                result = new IncompleteDeclaration(
                    declaration.Identifier,
                    declaration.Alias,
                    declaration.AttributeDeclarations,
                    declaration.LeadingComments,
                    declaration.TrailingComments,
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is AttributeDeclaration)
            {
                var overriden = declaration as AttributeDeclaration;
                // This constructor receives no AttributeDeclarations. Instead it passes the node's
                // own Attributes after Text.
                result = new AttributeDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.Attributes, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is MacroDeclaration)
            {
                var overriden = declaration as MacroDeclaration;
                // Macro declarations add Replacement to the common members.
                result = new MacroDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.Replacement, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is TypedefDeclaration)
            {
                var overriden = declaration as TypedefDeclaration;
                // Typedef declarations pass no AttributeDeclarations. Apart from identity and
                // offsets, only the comments, span, Text and EndText reach the clone.
                result = new TypedefDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.EndText, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration is ConditionalInclusionDeclaration)
            {
                var overriden = declaration as ConditionalInclusionDeclaration;
                // Neither attributes nor comments are passed here. Only Identifier, Alias, span,
                // Text, EndText and the offsets reach the clone.
                result = new ConditionalInclusionDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.EndText, 
                    declaration.StartOffset,
                    declaration.EndOffset);
            }
            else if (declaration is PreprocessorDirectiveDeclaration)
            {
                // This constructor takes Text before LocationSpan, the reverse of the other
                // branches, and receives no attributes or comments.
                result = new PreprocessorDirectiveDeclaration(
                    declaration.Identifier,
                    declaration.Alias,
                    declaration.Text,
                    declaration.LocationSpan,
                    declaration.StartOffset,
                    declaration.EndOffset);
            }
            else if (declaration is MultiFileDeclaration)
            {
                // Built with no arguments, so none of the original's values reach the clone except
                // the Id, FileName and FileIdentifier that Clone copies afterwards.
                result = new MultiFileDeclaration();
            }
            else if (declaration is FileDeclaration)
            {
                var overriden = declaration as FileDeclaration;
                // File declarations pass no Identifier, Alias, attributes or trailing comments.
                // They add FileLanguage, EndText, IsUnrebuiltFile and Errors, and read Text and
                // the offsets through the cast variable, which refers to the same object.
                result = new FileDeclaration(
                    overriden.FileLanguage, 
                    declaration.LeadingComments,
                    declaration.LocationSpan,
                    overriden.Text, 
                    overriden.EndText,
                    overriden.IsUnrebuiltFile,
                    overriden.Errors,
                    overriden.StartOffset, 
                    overriden.EndOffset);
            }
            else if (declaration is ContainerDeclaration)
            {
                var overriden = declaration as ContainerDeclaration;
                // Container declarations add EndText to the common members.
                result = new ContainerDeclaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments,
                    declaration.LocationSpan, 
                    declaration.Text, 
                    overriden.EndText, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else if (declaration != null)
            {
                // Reached for the base Declaration class and for any subclass not matched above.
                // Such a subclass is copied as a plain Declaration holding only the common
                // members.
                result = new Declaration(
                    declaration.Identifier, 
                    declaration.Alias, 
                    declaration.AttributeDeclarations, 
                    declaration.LeadingComments, 
                    declaration.TrailingComments, 
                    declaration.LocationSpan, 
                    declaration.Text, 
                    declaration.StartOffset, 
                    declaration.EndOffset);
            }
            else
            {
                // Null input yields a null result.
                result = null;
            }

            return result;
        }
    }
}
