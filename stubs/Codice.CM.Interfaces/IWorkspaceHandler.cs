// Stand-in for IWorkspaceHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IWorkspaceHandler
    {
        WorkspaceInfo GetWorkspaceFromPath(string wkPath, bool bUseCache);

        void WaitUntilDynamicWorkspaceIsMounted(WorkspaceInfo wkInfo, TimeSpan maxWaitTime);
    }
}
