/*
 * The three contributors of a merge: base, source and destination.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public enum Contributor
    {
        Base,
        Source,
        Destination
    }
}
