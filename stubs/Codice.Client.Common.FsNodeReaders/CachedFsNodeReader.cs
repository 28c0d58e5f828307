// Stand-in for CachedFsNodeReader of the client core (Codice.Client.Common.FsNodeReaders): reads each directory from
// disk once and answers from what it read until it is replaced.
using System.Collections.Generic;

namespace Codice.Client.Common.FsNodeReaders
{
    public class CachedFsNodeReader : FsReader.IFsNodeReader
    {
        public IReadOnlyList<FsNode> GetNodes(string path)
        {
            lock (mNodes)
            {
                IReadOnlyList<FsNode> result;
                if (!mNodes.TryGetValue(path, out result))
                {
                    result = new FsReader().GetNodes(path);
                    mNodes[path] = result;
                }

                return result;
            }
        }

        readonly Dictionary<string, IReadOnlyList<FsNode>> mNodes = new Dictionary<string, IReadOnlyList<FsNode>>();
    }
}
