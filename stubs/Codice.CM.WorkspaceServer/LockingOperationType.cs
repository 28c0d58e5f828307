// Stand-in for LockingOperationType of the workspace server (Codice.CM.WorkspaceServer): why a workspace is locked.
namespace Codice.CM.WorkspaceServer
{
    public enum LockingOperationType
    {
        TransactionalOperation,
        Command,
        LockUndoing
    }
}
