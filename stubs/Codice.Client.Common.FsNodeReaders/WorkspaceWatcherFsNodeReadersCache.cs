// Stand-in for WorkspaceWatcherFsNodeReadersCache of the client core (Codice.Client.Common.FsNodeReaders): the file
// system watchers of the workspaces. The stand-in watches no workspace, so items are read from disk.
using Codice.CM.Common;

namespace Codice.Client.Common.FsNodeReaders
{
    public class WorkspaceWatcherFsNodeReadersCache
    {
        public static WorkspaceWatcherFsNodeReadersCache Get()
        {
            return mInstance;
        }

        public bool TryGetWorkspaceFsNodeReader(WorkspaceInfo wkInfo, out IWatcherFsReader watcherFsReader)
        {
            watcherFsReader = null;
            return false;
        }

        public bool IsWatcherEnabled(WorkspaceInfo wkInfo)
        {
            return false;
        }

        public FsReader.IFsNodeReader GetWorkspaceWatcherFsReader(
            WorkspaceInfo wkInfo, BuildWorkspacekIsRelevantNewChange isRelevantNewChange)
        {
            return new CachedFsNodeReader();
        }

        static readonly WorkspaceWatcherFsNodeReadersCache mInstance = new WorkspaceWatcherFsNodeReadersCache();
    }
}
