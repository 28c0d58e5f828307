// Stand-in for MergeConflict of the client core (Codice.CM.Common.Merge): a conflict of a merge, the differences of
// both contributors and whether it is solved already.
using Codice.CM.Common;

namespace Codice.CM.Common.Merge
{
    public class MergeConflict
    {
        public bool IsSolved;

        public Difference SrcDiff;
        public Difference DstDiff;

        public RepId GetRepId()
        {
            Difference difference = SrcDiff != null && SrcDiff.RevInfo != null ? SrcDiff : DstDiff;

            if (difference.RevInfo != null)
                return difference.RevInfo.RepId;

            return difference.Base != null ? difference.Base.RepId : RepId.Invalid;
        }
    }
}
