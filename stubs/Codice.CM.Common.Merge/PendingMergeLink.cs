// Stand-in for PendingMergeLink of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class PendingMergeLink
    {
        public MergeType MergeType;
        public long SourceChangesetId;
        public long BaseChangesetId = -1;
    }
}
