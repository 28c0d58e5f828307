// Stand-in for ITransactionManager of the workspace server (Codice.CM.WorkspaceServer): workspace locks and transactions.
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public interface ITransactionManager
    {
        void LockWorkspace(WorkspaceInfo wkInfo, LockingOperationType operationType);
        void UnlockWorkspace(WorkspaceInfo wkInfo);
        void CreateMainWorkspaceTransaction(WorkspaceInfo wkInfo, LockingOperationType operationType);
        void CommitMainWorkspaceTransaction(WorkspaceInfo wkInfo);
        void RollbackMainWorkspaceTransaction(WorkspaceInfo wkInfo);
    }
}
