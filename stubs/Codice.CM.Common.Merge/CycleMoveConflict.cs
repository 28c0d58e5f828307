// Stand-in for CycleMoveConflict of the client core (Codice.CM.Common.Merge): moves of both contributors that put two
// directories inside each other. The stand-in finder compares files only, so it finds none.
namespace Codice.CM.Common.Merge
{
    public class CycleMoveConflict : DirectoryConflict
    {
    }
}
