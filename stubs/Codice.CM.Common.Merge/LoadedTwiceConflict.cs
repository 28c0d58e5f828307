// Stand-in for LoadedTwiceConflict of the client core (Codice.CM.Common.Merge): an item loaded at two paths after the
// merge. The stand-in finder compares items by id, so it finds none.
namespace Codice.CM.Common.Merge
{
    public class LoadedTwiceConflict : DirectoryConflict
    {
    }
}
