// Stand-in for MergeSource of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class MergeSource
    {
        public RepositoryInfo repInfo;
        public long srcCsetId;
        public long dstCsetId;
        public long dstBrId;
        public long ancestorCsetId;
        public MergeType mergeType;
        public MergeOptions mergeOptions;
        public Merge.MergeConflictArray PreviousSolvedConflicts;
    }
}
