// Stand-in for WorkspaceWatcherFsNodeReadersCache of the client core (Codice.Client.Common.FsNodeReaders), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common.FsNodeReaders
{
    public class WorkspaceWatcherFsNodeReadersCache
    {
        public static WorkspaceWatcherFsNodeReadersCache Get()
        {
            throw new NotSupportedException("Get is not stood in");
        }

        public bool TryGetWorkspaceFsNodeReader(WorkspaceInfo wkInfo, out IWatcherFsReader watcherFsReader)
        {
            throw new NotSupportedException("TryGetWorkspaceFsNodeReader is not stood in");
        }
    }
}
