// Stand-in for FullyCheckedDirectory of the client core (Codice.CM.Common.Partial), which is not part of this project.
namespace Codice.CM.Common.Partial
{
    public class FullyCheckedDirectory
    {
        public string Path;
    }
}
