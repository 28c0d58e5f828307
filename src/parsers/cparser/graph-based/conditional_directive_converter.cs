/*
 * Regroups a flat list of sibling nodes so that each top-level conditional preprocessor block
 * becomes one container node holding the nodes between its opening and closing directives.
 * ConvertToContainerDeclaration walks the children from last to first, counting closing directives
 * up and opening directives down. When the count returns to zero, it rewrites the opening node's
 * declaration to span both directives, moves the enclosed siblings under it, and removes them
 * along with the closing node. It then recurses into each child reached at depth zero, including
 * the new container, so nested blocks are grouped one level at a time.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge 
{
    internal class ConditionalDirectiveConverter 
    {
        private const string CONDITIONAL_INCLUSION_ALIAS = "conditional inclusion: ";

        internal void ConvertToContainerDeclaration(TreeNode root)
        {
            if (!root.HasChildren)
                return;

            var endIfIndex = -1;
            var nestedIndentation = 0;
            // Walking backwards means RemoveRange only touches indices above the current one, so
            // the indices still to be visited stay valid.
            for (var childrenNode = root.Children.Count - 1; childrenNode >= 0; childrenNode--)
            {
                var child = root.Children[childrenNode];

                if (IsConditionalDirectiveFooter(child.Declaration))
                {
                    nestedIndentation++;
                    // Only the outermost closing directive is remembered; inner ones just deepen
                    // the count.
                    endIfIndex = nestedIndentation == 1 ? childrenNode : endIfIndex;
                    continue;
                }

                if (IsConditionalDirectiveHeader(child.Declaration))
                {
                    nestedIndentation--;
                    if (nestedIndentation==0)
                    {
                        var conditionalDeclaration = GetConditionalDeclaration(child.Declaration, root.Children[endIfIndex].Declaration);
                        // Example: children [A, #if, B, #endif, C] with the header at 1 and the
                        // endif at 3 take range (2, 1) = [B], then RemoveRange(2, 2) drops B and
                        // the #endif, leaving [A, #if{B}, C].
                        var contentInConditionalDirective = root.Children.GetRange(childrenNode + 1, endIfIndex - childrenNode - 1);
                        root.Children[childrenNode].SetDeclaration(conditionalDeclaration);
                        root.Children[childrenNode].AddChildren(contentInConditionalDirective);
                        root.Children.RemoveRange(childrenNode + 1, endIfIndex - childrenNode);
                    }
                }

                // Nodes inside an open block are not recursed here; they are handled after being
                // moved under their container.
                if (nestedIndentation != 0)
                    continue;

                ConvertToContainerDeclaration(child);
            }
        }

        private ConditionalInclusionDeclaration GetConditionalDeclaration(
            Declaration headerDeclaration, Declaration footerDeclaration)
        {
            var locationSpan = new LocationSpan(
                headerDeclaration.LocationSpan.StartLine,
                headerDeclaration.LocationSpan.StartColumn,
                footerDeclaration.LocationSpan.EndLine,
                footerDeclaration.LocationSpan.EndColumn);

            return new ConditionalInclusionDeclaration(
                headerDeclaration.Identifier,
                CONDITIONAL_INCLUSION_ALIAS + headerDeclaration.Alias,
                locationSpan,
                headerDeclaration.Text,
                footerDeclaration.Text,
                headerDeclaration.StartOffset,
                footerDeclaration.EndOffset);
        }

        private bool IsConditionalDirectiveHeader(Declaration declaration)
        {
            if (!(declaration is PreprocessorDirectiveDeclaration))
                return false;

            return declaration.Alias == "if" || declaration.Alias == "ifdef"
                || declaration.Alias == "ifndef";
        }

        private bool IsConditionalDirectiveFooter(Declaration declaration)
        {
            if (!(declaration is PreprocessorDirectiveDeclaration))
                return false;

            return declaration.Alias == "endif";
        }
    }
}
