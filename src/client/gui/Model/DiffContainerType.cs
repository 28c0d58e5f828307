/*
 * Identifies which side of a diff a container holds: Source or Destination.
 */
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public enum DiffContainerType
    {
        Source,
        Destination
    }
}
