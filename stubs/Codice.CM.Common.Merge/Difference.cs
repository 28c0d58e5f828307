// Stand-in for Difference of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class Difference
    {
        public enum DiffNodeStatus
        {
            None,
            Added,
            Changed,
            Removed,
            RelocatedFrom,
            CHANGED,
            ChangedDestination
        }

        public string Path;
        public RevisionInfo RevInfo;
        public DiffNodeStatus Status;

        public RevisionInfo Base;

        public int ItemFSProtection;
        public long ParentItemId;
        public long ItemId;
        public bool IsDirectory;
    }
}
