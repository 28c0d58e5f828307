// Stand-in for the workspace server's workspace handler (Codice.CM.WorkspaceServer): workspaces of the WorkspaceStore.
using System;
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceHandler : IWorkspaceHandler
    {
        public WorkspaceInfo GetWorkspaceFromPath(string wkPath, bool bUseCache)
        {
            return WorkspaceStore.FindFromPath(wkPath);
        }

        public void WaitUntilDynamicWorkspaceIsMounted(WorkspaceInfo wkInfo, TimeSpan maxWaitTime)
        {
            // This stub always throws, while the workspace server's handler waits, up to
            // maxWaitTime, for the dynamic workspace to be mounted.
            throw new NotSupportedException("WaitUntilDynamicWorkspaceIsMounted is not stood in");
        }
    }
}
