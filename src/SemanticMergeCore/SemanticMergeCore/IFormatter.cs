/*
 * Contract for two string-to-string calls: Format and FormatDocument.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IFormatter
    {
        string Format(string code);
        string FormatDocument(string code);
    }
}
