/*
 * Container declaration that also carries a modifier list and an inheritance list. Both
 * constructors replace a null inheritance argument with an empty list, so AddInheritance can
 * always append. The Testing helpers change modifiers or inheritance after construction. The
 * modifier helper also rewrites the first occurrence of the old modifier text in Text, while the
 * inheritance helper leaves Text unchanged.
 */
using System.Collections.Generic;

using Codice.Utils;

namespace Codice.Tree
{
    public class TypeDeclaration : ContainerDeclaration, IModifiable
    {
        public List<string> Modifiers { get; protected set; }
        public List<string> Inheritance { get; protected set; }

        public TypeDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            List<string> modifiers,
            List<string> inheritance)
            : base(identifier, alias, attributes, leadingComments, trailingComments,
                locationSpan, text, endText)
        {
            Modifiers = modifiers;
            Inheritance = inheritance ?? new List<string>();
        }

        /// <summary>
        /// Same as the first constructor, but it also passes startOffset and endOffset to the base.
        /// </summary>
        public TypeDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            string endText,
            List<string> modifiers,
            List<string> inheritance,
            int startOffset,
            int endOffset)
            : base(identifier, alias, attributes, leadingComments, trailingComments,
                locationSpan, text, endText, startOffset, endOffset)
        {
            Modifiers = modifiers;
            Inheritance = inheritance ?? new List<string>();
        }

        protected static void SetModifiersTesting(
            TypeDeclaration declaration, List<string> modifiers)
        {
            ReplaceFirstOccurrenceInText(declaration,
                GetText(declaration.Modifiers),
                GetText(modifiers));

            declaration.Modifiers = modifiers;
        }

        /// <summary>
        /// Unlike the constructors, this sets the list as given, including null, and does not touch
        /// Text.
        /// </summary>
        protected static void SetInheritanceTesting(
            TypeDeclaration declaration, List<string> inheritance)
        {
            declaration.Inheritance = inheritance;
        }

        public void AddInheritance(string baseClass)
        {
            Inheritance.Add(baseClass);
        }
    }
}
