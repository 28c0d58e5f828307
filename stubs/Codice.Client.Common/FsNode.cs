// Stand-in for FsNode of the client core (Codice.Client.Common): a file or folder read from disk.
namespace Codice.Client.Common
{
    public class FsNode
    {
        public string Name;
        public bool IsDir;
        public long Size;
    }
}
