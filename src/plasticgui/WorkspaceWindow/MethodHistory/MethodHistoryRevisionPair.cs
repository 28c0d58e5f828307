/*
 * Pairs a revision with its parent for one comparison step; ParentRevision is null when the child
 * has no known parent.
 */
namespace PlasticGui.WorkspaceWindow.MethodHistory
{
    public class MethodHistoryRevisionPair
    {
        public MethodHistoryRevision ParentRevision { get; set; }
        public MethodHistoryRevision ChildRevision { get; set; }

        public MethodHistoryRevisionPair(
            MethodHistoryRevision parentRevision,
            MethodHistoryRevision childRevision)
        {
            ParentRevision = parentRevision;
            ChildRevision = childRevision;
        }
    }
}
