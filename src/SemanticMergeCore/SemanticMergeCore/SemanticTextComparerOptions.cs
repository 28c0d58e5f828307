/*
 * Exposes a single constant named as the default options for the semantic text comparer.
 */
namespace Codice.CM.SemanticMerge
{
    public static class SemanticTextComparerOptions
    {
        public const int DefaultOptions = 4;
    }
}
