// Stand-in for the workspace server's tree handler (Codice.CM.WorkspaceServer): guards the workspaces' metadata.
using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceTreeHandler : IWorkspaceTreeHandler
    {
        public void AcquireReaderLock(WorkspaceInfo wkInfo)
        {
            System.Threading.Monitor.Enter(mLock);
        }

        public void ReleaseReaderLock(WorkspaceInfo wkInfo)
        {
            System.Threading.Monitor.Exit(mLock);
        }

        readonly object mLock = new object();
    }
}
