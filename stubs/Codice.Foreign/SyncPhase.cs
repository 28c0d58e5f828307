// Stand-in for SyncPhase of the client core's foreign SCM sync (Codice.Foreign): how far a phase of a sync has got.
namespace Codice.Foreign
{
    public class SyncPhase
    {
        public PhaseIdentifier Name;
        public long Current;
        public long Total;
        public bool IsIndeterminate;
        public bool IsCompleted;
        public bool IsDataSize;
    }
}
