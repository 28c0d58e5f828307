/*
 * Start and end line and column of a node, made zero-based by
 * ExternalSyntaxTreeBuilder.GetLocationSpan.
 */
namespace Codice.CM.SemanticMerge
{
    public class NodeLocationSpan
    {
        public Location StartLocation { get; private set; }
        public Location EndLocation { get; private set; }

        public NodeLocationSpan(Location startLocation, Location endLocation)
        {
            StartLocation = startLocation;
            EndLocation = endLocation;
        }
    }
}
