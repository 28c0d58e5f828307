/*
 * Picks which declaration of a difference to show for a given code side. On the base side, changed
 * and moved differences yield their base declaration, and every other case yields the difference's
 * own declaration. The two methods return the same result for every input.
 */
using Codice.Tree;
using Codice.CM.SemanticMerge;
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class DeclarationFromCodeTypeResolver
    {
        public static Declaration GetDeclarationDiff(
            Difference diff, SourceCodeType codeType)
        {
            if (codeType != SourceCodeType.Base)
                return diff.Declaration;

            if (diff is DiffChanged)
                return ((DiffChanged)diff).BaseDeclaration;

            if (diff is DiffMoved)
                return ((DiffMoved)diff).BaseDeclaration;

            return diff.Declaration;
        }


        public static Declaration GetDeclaration(
            Difference diff, SourceCodeType codeType)
        {
            if (codeType == SourceCodeType.Base)
            {
                if (diff is DiffChanged)
                    return ((DiffChanged)diff).BaseDeclaration;

                if (diff is DiffMoved)
                    return ((DiffMoved)diff).BaseDeclaration;
            }

            return diff.Declaration;
        }
    }
}
