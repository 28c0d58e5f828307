// Stand-in for ReadonlyXlinkConflict of the client core (Codice.CM.Common.Merge): a read-only Xlink changed by both
// contributors. The stand-in repositories have no Xlinks.
namespace Codice.CM.Common.Merge
{
    public class ReadonlyXlinkConflict : DirectoryConflict
    {
    }
}
