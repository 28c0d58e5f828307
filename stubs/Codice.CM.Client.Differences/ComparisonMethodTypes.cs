// Stand-in for the product's text diff library (Codice.CM.Client.Differences): how lines are compared.
namespace Codice.CM.Client.Differences
{
    public enum ComparisonMethodTypes
    {
        None,
        RecognizeAll,
        IgnoreEol,
        IgnoreWhitespace,
        IgnoreEolWhitespace,
        TextCharacter,
        NoComparison
    }
}
