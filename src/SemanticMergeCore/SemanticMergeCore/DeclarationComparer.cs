using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class DeclarationComparer
    {
        /// <summary>
        /// Equal when the runtime types match and the aliases are equal or sit in the same group of
        /// Declaration.EQUAL_ALIASES.
        /// </summary>
        public static bool EqualsType(
            Declaration srcDeclaration,
            Declaration dstDeclaration)
        {
            if (!srcDeclaration.GetType().Equals(dstDeclaration.GetType()))
                return false;

            return EqualsAlias(
                srcDeclaration.Alias,
                dstDeclaration.Alias,
                Declaration.EQUAL_ALIASES);
        }

        public static bool EqualsDeclaration(
            Declaration srcDeclaration,
            Declaration dstDeclaration)
        {
            if (!EqualsType(srcDeclaration, dstDeclaration))
                return false;

            if (srcDeclaration.Text != dstDeclaration.Text)
                return false;

            // Non-container declarations are equal once type and text match. Containers must also
            // match their closing text.
            if (!ContainerDeclaration.IsContainer(srcDeclaration))
                return true;

            ContainerDeclaration srcContainer = srcDeclaration as ContainerDeclaration;
            ContainerDeclaration dstContainer = dstDeclaration as ContainerDeclaration;

            return srcContainer.EndText == dstContainer.EndText;
        }

        internal static bool Renames(
            Declaration srcDeclaration,
            Declaration dstDeclaration)
        {
            if (!EqualsType(srcDeclaration, dstDeclaration))
                return false;

            // A rename is a type match with a different identifier. Text is not compared here.
            return srcDeclaration.Identifier != dstDeclaration.Identifier;
        }

        internal static bool Modifies(
            Declaration srcDeclaration,
            Declaration dstDeclaration,
            CompareOptions options,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (!EqualsType(srcDeclaration, dstDeclaration))
                return false;

            // The source text is taken with the destination identifier, so the name is not one of
            // the differences compared.
            return !TextComparer.Compare(
                srcDeclaration.GetTextWithIdentifier(dstDeclaration.Identifier),
                dstDeclaration.GetText(),
                options,
                textSettings,
                formatter);
        }

        static bool EqualsAlias(
            string srcDeclarationAlias,
            string dstDeclarationAlias,
            List<List<string>> equalAliases)
        {
            if (equalAliases == null)
                return srcDeclarationAlias == dstDeclarationAlias;

            // The first group containing the source alias decides. If no group contains it, the
            // aliases must match exactly.
            foreach (List<string> aliases in equalAliases)
            {
                if (aliases.Contains(srcDeclarationAlias))
                    return aliases.Contains(dstDeclarationAlias);
            }

            return srcDeclarationAlias == dstDeclarationAlias;
        }
    }
}
