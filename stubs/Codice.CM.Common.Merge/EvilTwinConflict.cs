// Stand-in for EvilTwinConflict of the client core (Codice.CM.Common.Merge): both contributors added an item at one path.
namespace Codice.CM.Common.Merge
{
    public class EvilTwinConflict : DirectoryConflict, IRenameResolution
    {
        public EvilTwinConflict(Difference srcDiff, Difference dstDiff)
        {
            SrcDiff = srcDiff;
            DstDiff = dstDiff;
        }

        public bool IsMovedEvilTwin
        {
            get { return SrcDiff is DiffMoved; }
        }

        public void RenameDestination(string newName)
        {
            Solve(DirectoryConflictResolveActions.RenameOnDst, newName);
        }
    }
}
