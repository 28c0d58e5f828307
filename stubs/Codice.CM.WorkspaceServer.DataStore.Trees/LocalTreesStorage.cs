// Stand-in for LocalTreesStorage of the workspace server (Codice.CM.WorkspaceServer.DataStore.Trees): the local
// tree of a workspace is its folder on disk, so its size is the number of items under the workspace root.
using System.IO;
using System.Linq;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.Trees
{
    public static class LocalTreesStorage
    {
        public static bool IsAnyCachedTreeBiggerThan(WorkspaceInfo wkInfo, int maxNodes)
        {
            if (!Directory.Exists(wkInfo.ClientPath))
                return false;

            return Directory.EnumerateFileSystemEntries(
                wkInfo.ClientPath, "*", SearchOption.AllDirectories).Skip(maxNodes).Any();
        }
    }
}
