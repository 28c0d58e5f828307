/*
 * Selects one of the four merge texts: source, base, destination or result.
 */
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public enum SourceCodeType
    {
        Source,
        Base,
        Destination,
        Result
    }
}
