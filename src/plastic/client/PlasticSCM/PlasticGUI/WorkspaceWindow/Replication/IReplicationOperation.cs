/*
 * Actions on a replication operation: cancel, skip when available, or retry.
 */
namespace PlasticGui.WorkspaceWindow.Replication
{
    public interface IReplicationOperation
    {
        void Cancel();

        void Skip();

        void Retry(BranchReplicationData replicationData);

        bool IsSkipOptionAvailable();
    }
}
