// Stand-in for SyncStatus of the client core's foreign SCM sync (Codice.Foreign): the stage a sync is at.
namespace Codice.Foreign
{
    public enum SyncStatus
    {
        Pull,
        Push,
        Conflict,
        Finished
    }
}
