// Stand-in for MergeResultStatus of the client core (Codice.CM.Common.Merge): how a merge calculation ended.
namespace Codice.CM.Common.Merge
{
    public enum MergeResultStatus
    {
        OK,
        NONE,
        UPTODATE,
        ALREADYMERGED,
        CANTCALCULATEANCESTOR,
        InvalidDestinationBranch,
        NoBaseLayout,
        NO_CHANGES_INVOLVED,
        CHANGES_ALREADY_SUBTRACTED,
        CHANGES_ALREADY_CONNECTED,
        NO_SRC_CHANGES_CONNECTED,
        INVALID_INTERVAL
    }
}
