/*
 * Selects one of four sides: source, base, destination or result.
 */
namespace Codice.CM.SemanticMerge.Gui.Model.Sync
{
    public enum SyncDeclarationFrom
    {
        Source,
        Base,
        Destination,
        Result
    }
}
