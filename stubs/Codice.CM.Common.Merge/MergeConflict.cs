// Stand-in for MergeConflict of the client core (Codice.CM.Common.Merge): a conflict of a merge and the differences of both contributors.
using Codice.CM.Common;

namespace Codice.CM.Common.Merge
{
    public class MergeConflict
    {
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
