// Stand-in for MergeResultStatus of the client core (Codice.CM.Common.Merge): how a merge calculation ended.
namespace Codice.CM.Common.Merge
{
    public enum MergeResultStatus
    {
        OK,
        NONE,
        NO,
        CHANGES,
        UPTODATE,
        ALREADYMERGED,
        CANTCALCULATEANCESTOR,
        INVALID,
        InvalidDestinationBranch,
        NoBaseLayout
    }
}
