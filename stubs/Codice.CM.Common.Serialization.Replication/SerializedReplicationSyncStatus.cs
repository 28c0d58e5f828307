// Stand-in for SerializedReplicationSyncStatus of the client core (Codice.CM.Common.Serialization.Replication), which is not part of this project.
namespace Codice.CM.Common.Serialization.Replication
{
    public class SerializedReplicationSyncStatus
    {
        public Codice.CM.Common.Replication.ReplicationSyncStatus Data;
    }
}
