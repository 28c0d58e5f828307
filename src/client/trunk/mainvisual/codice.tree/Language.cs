/*
 * Source languages the tree code tells apart, plus Unsupported and External.
 */
namespace Codice.Tree
{
    public enum Language
    {
        Unsupported,
        CSharp,
        VB,
        Java,
        C,
        CPlusPlus,
        PHP,
        External
    }
}
