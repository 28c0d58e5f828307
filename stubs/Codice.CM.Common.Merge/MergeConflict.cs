// Stand-in for MergeConflict of the client core (Codice.CM.Common.Merge): a conflict of a merge and whether it is
// solved already.
namespace Codice.CM.Common.Merge
{
    public class MergeConflict
    {
        public bool IsSolved;
    }
}
