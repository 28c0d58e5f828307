/*
 * Plain declaration that adds no members of its own over Declaration. Its two constructors pass
 * every argument straight to the matching base constructors; the second also forwards the start
 * and end offsets.
 */
using System.Collections.Generic;

namespace Codice.Tree
{
    public class UsingDeclaration : Declaration
    {
        public UsingDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text) : base(identifier, alias, attributes, leadingComments,
                trailingComments, locationSpan, text)
        {
        }

        /// <summary>
        /// This overload differs only in forwarding startOffset and endOffset.
        /// </summary>
        public UsingDeclaration(
            string identifier,
            string alias,
            List<AttributeDeclaration> attributes,
            List<string> leadingComments,
            List<string> trailingComments,
            LocationSpan locationSpan,
            string text,
            int startOffset,
            int endOffset)
            : base(identifier, alias, attributes, leadingComments,
                trailingComments, locationSpan, text, startOffset, endOffset)
        {
        }
    }
}
