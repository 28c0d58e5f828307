// Stand-in for DiffRevisionData of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class DiffRevisionData
    {
        public string file;
        public string symbolicName;
        public string fileExt;
        public int FsProtection;
        public bool IsEmptyRevision;
        public bool bLocal;
    }
}
