// Stand-in for the client core's replication (Codice.Client.BaseCommands.Replication): an operation
// that can be cancelled and tells its status.
using Codice.CM.Common.Replication;

namespace Codice.Client.BaseCommands.Replication
{
    public abstract class ReplicationOperation
    {
        public void Cancel()
        {
            mStatus.Status = EnumReplicationStatus.Cancelled;
        }

        public ReplicationStatus GetStatus()
        {
            return mStatus;
        }

        protected readonly ReplicationStatus mStatus = new ReplicationStatus();
    }
}
