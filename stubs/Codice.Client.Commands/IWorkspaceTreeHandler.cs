// Stand-in for IWorkspaceTreeHandler of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public interface IWorkspaceTreeHandler
    {
        void AcquireReaderLock(WorkspaceInfo wkInfo);
        void ReleaseReaderLock(WorkspaceInfo wkInfo);
    }
}
