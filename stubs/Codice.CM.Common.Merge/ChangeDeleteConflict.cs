// Stand-in for ChangeDeleteConflict of the client core (Codice.CM.Common.Merge): an item changed by one contributor and deleted by the other.
namespace Codice.CM.Common.Merge
{
    public class ChangeDeleteConflict : DirectoryConflict
    {
        public ChangeDeleteConflict(Difference srcDiff, Difference dstDiff)
        {
            SrcDiff = srcDiff;
            DstDiff = dstDiff;
        }

        public bool IsChangeDelete
        {
            get { return DstDiff.Status == Difference.DiffNodeStatus.Removed; }
        }
    }
}
