/*
 * Character offsets of a node in the source, both ends inclusive as read by
 * ExternalSyntaxTreeBuilder.GetText.
 */
namespace Codice.CM.SemanticMerge
{
    public class NodeSpan
    {
        public int StartOffSet { get; private set; }
        public int EndOffSet { get; private set; }

        public NodeSpan(int startOffSet, int endOffSet)
        {
            StartOffSet = startOffSet;
            EndOffSet = endOffSet;
        }
    }
}
