// Stand-in for MoveDeleteConflict of the client core (Codice.CM.Common.Merge): an item moved by one contributor and
// deleted by the other.
namespace Codice.CM.Common.Merge
{
    public class MoveDeleteConflict : DirectoryConflict
    {
        public MoveDeleteConflict(Difference srcDiff, Difference dstDiff)
        {
            SrcDiff = srcDiff;
            DstDiff = dstDiff;
        }

        public bool IsMoveDelete
        {
            get { return DstDiff.Status == Difference.DiffNodeStatus.Removed; }
        }
    }
}
