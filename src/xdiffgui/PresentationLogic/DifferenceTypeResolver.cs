/*
 * Maps a difference's kind to its localized label for Added, Moved, Deleted and Changed, and
 * returns null for any other kind.
 */
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.Gui;

namespace XDiffGui.Semantic
{
    public class DifferenceTypeResolver
    {
        public static string GetDifferenceName(Difference difference)
        {
            switch (difference.Type)
            {
                case DifferenceType.Added:
                        return SemanticLocalization.GetString(SemanticLocalization.Name.Added);
                case DifferenceType.Moved:
                        return SemanticLocalization.GetString(SemanticLocalization.Name.Moved);
                case DifferenceType.Deleted:
                        return SemanticLocalization.GetString(SemanticLocalization.Name.Deleted);
                case DifferenceType.Changed:
                        return SemanticLocalization.GetString(SemanticLocalization.Name.Changed);
                default:
                        return null;
            }
        }
    }
}
