/*
 * Picks the declaration shown for a difference, using the base side for changes, and builds a
 * description only for moved differences, resolved as the destination side; other kinds get null.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace XDiffGui.Semantic
{
    public static class DeclarationBuilder
    {
        public static Declaration GetDeclaration(Difference difference)
        {
            return difference is DiffChanged ? ((DiffChanged)difference).BaseDeclaration : difference.Declaration;
        }

        public static string GenerateDescription(Difference difference, DifferenceDescriptionResolver descriptionResolver)
        {
            return difference is DiffMoved ? descriptionResolver.GetDescription(difference, false) : null;
        }
    }
}
