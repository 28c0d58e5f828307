// Stand-in for PhaseIdentifier of the client core's foreign SCM sync (Codice.Foreign): the phases a sync reports.
namespace Codice.Foreign
{
    public enum PhaseIdentifier
    {
        UpgradingMappings,
        ReceivingReferences,
        DeterminingSyncType,
        SyncTypeInfo,
        Compressing,
        Downloading,
        Processing,
        Importing,
        Exporting,
        Packaging,
        Uploading
    }
}
