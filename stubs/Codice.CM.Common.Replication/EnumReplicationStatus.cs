// Stand-in for the client core's replication data (Codice.CM.Common.Replication): replication states.
namespace Codice.CM.Common.Replication
{
    public enum EnumReplicationStatus
    {
        Running,
        Finished,
        Cancelled,
        Failed
    }
}
