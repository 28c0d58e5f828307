// Stand-in for MergeResult of the client core (Codice.CM.Common.Merge), which is not part of this project.
namespace Codice.CM.Common.Merge
{
    public class MergeResult
    {
        public long[] AncestorCsetIds;
        public MergeTreeResult ResultConflicts;
        public MergeResultStatus ResultStatus;
    }
}
