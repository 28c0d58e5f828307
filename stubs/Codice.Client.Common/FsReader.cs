// Stand-in for FsReader of the client core (Codice.Client.Common): reads the entries of a folder.
using System.Collections.Generic;
using System.IO;

namespace Codice.Client.Common
{
    public class FsReader
    {
        public Dictionary<string, FsNode> GetNodesHashed(string path)
        {
            if (!Directory.Exists(path))
                return null;

            Dictionary<string, FsNode> result = new Dictionary<string, FsNode>();

            foreach (FileSystemInfo info in new DirectoryInfo(path).EnumerateFileSystemInfos())
            {
                FileInfo file = info as FileInfo;
                result[info.Name] = new FsNode
                {
                    Name = info.Name,
                    IsDir = file == null,
                    Size = file == null ? 0 : file.Length
                };
            }

            return result;
        }
    }
}
