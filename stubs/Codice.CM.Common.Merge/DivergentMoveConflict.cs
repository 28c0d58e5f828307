// Stand-in for DivergentMoveConflict of the client core (Codice.CM.Common.Merge): both contributors moved an item
// to different paths.
namespace Codice.CM.Common.Merge
{
    public class DivergentMoveConflict : DirectoryConflict
    {
        public DivergentMoveConflict(Difference srcDiff, Difference dstDiff)
        {
            SrcDiff = srcDiff;
            DstDiff = dstDiff;
        }
    }
}
