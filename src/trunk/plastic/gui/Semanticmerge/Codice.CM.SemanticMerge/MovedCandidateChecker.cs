/*
 * Decides whether a deleted node and an added node may be reported as a move, and whether a node
 * may be reported as a rename. The rules look at the declaration kind, at the alias deny-lists on
 * Declaration and, for properties, at what the body contains.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal static class MovedCandidateChecker
    {
        /// <summary>
        /// Inside one file any kind may move. Across files, usings, namespaces, properties, fields
        /// and denied aliases are rejected, and only the deleted node's declaration is checked.
        /// </summary>
        internal static bool CanBeMoved(TreeNode deleted, TreeNode added)
        {
            if (deleted.Declaration.FileIdentifier == added.Declaration.FileIdentifier)
                return true;
            if (deleted.Declaration is UsingDeclaration)
                return false;
            if (deleted.Declaration is NamespaceDeclaration)
                return false;
            if (deleted.Declaration is PropertyDeclaration)
                return false;
            if (deleted.Declaration is FieldDeclaration)
                return false;
            if (IsNotAllowedAlias(Declaration.NOT_ALLOWED_MOVE_ALIASES, deleted.Declaration.Alias))
                return false;
            return true;
        }

        internal static bool CanBeRenamed(TreeNode node)
        {
            if (node.Declaration is UsingDeclaration)
                return false;
            if (IsNotAllowedAlias(Declaration.NOT_ALLOWED_RENAME_ALIASES, node.Declaration.Alias))
                return false;
            // A property qualifies only if its body holds something besides the listed body
            // keywords.
            if(node.Declaration is PropertyDeclaration)
                return HasBodyContent(node.Declaration as PropertyDeclaration);
            return true;
        }

        static bool HasBodyContent(PropertyDeclaration propertyDeclaration)
        {
            IList<string> elements = new BodyDiffComparableProxy(propertyDeclaration.Body).GetElements();
            // Without a keyword list any element counts as content, so only an empty body is
            // rejected.
            if (PropertyDeclaration.BODY_KEYWORDS == null)
                return elements.Count > 0;
            foreach (string element in elements)
            {
                if (!PropertyDeclaration.BODY_KEYWORDS.Contains(element))
                    return true;
            }
            return false;
        }

        static bool IsNotAllowedAlias(List<string> notAllowedAliases, string alias)
        {
            // A null deny-list allows every alias.
            if (notAllowedAliases == null)
                return false;
            return notAllowedAliases.Contains(alias);
        }
        
    }
}
