// Stand-in for FsReader of the client core (Codice.Client.Common): reads the items of a directory from disk, leaving
// out the workspace metadata folder.
using System.Collections.Generic;
using System.IO;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.Common
{
    public class FsReader
    {
        public interface IFsNodeReader
        {
            IReadOnlyList<FsNode> GetNodes(string path);
        }

        public FsReader()
        {
        }

        public FsReader(IFsNodeReader fsNodeReader)
        {
            mFsNodeReader = fsNodeReader;
        }

        public FsNode GetFsNodeFromPath(string path)
        {
            FileSystemInfo info = Directory.Exists(path) ?
                new DirectoryInfo(path) : new FileInfo(path);

            if (!info.Exists)
                return FsNode.Missing;

            FileInfo file = info as FileInfo;
            return new FsNode(
                info.Name, file == null, info.LinkTarget != null,
                file == null ? 0 : file.Length, info.LastWriteTimeUtc);
        }

        public IReadOnlyList<FsNode> GetNodes(string path)
        {
            if (mFsNodeReader != null)
                return mFsNodeReader.GetNodes(path);

            List<FsNode> result = new List<FsNode>();

            if (!Directory.Exists(path))
                return result;

            foreach (string entry in Directory.EnumerateFileSystemEntries(path))
            {
                if (Path.GetFileName(entry) == WorkspaceStore.METADATA_FOLDER)
                    continue;

                result.Add(GetFsNodeFromPath(entry));
            }

            return result;
        }

        public Dictionary<string, FsNode> GetNodesHashed(string path)
        {
            Dictionary<string, FsNode> result = new Dictionary<string, FsNode>(PathHelper.GetPathSorter());

            foreach (FsNode node in GetNodes(path))
                result[node.Name] = node;

            return result;
        }

        readonly IFsNodeReader mFsNodeReader;
    }
}
