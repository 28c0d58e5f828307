// Stand-in for GluonFileConflict of the client core (Codice.CM.Common.Update.Partial), which is not part of this project.
namespace Codice.CM.Common.Update.Partial
{
    public class GluonFileConflict
    {
        public string Path;
    }
}
