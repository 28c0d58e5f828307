// Stand-in for AddMoveConflict of the client core (Codice.CM.Common.Merge): an item added by one contributor where
// the other moved an item to. The stand-in finder reports such clashes as evil twins.
namespace Codice.CM.Common.Merge
{
    public class AddMoveConflict : DirectoryConflict
    {
        public bool IsAddMove
        {
            get { return DstDiff is DiffMoved; }
        }
    }
}
