// Stand-in for MergeStrategy of the client core (Codice.CM.Common): how the common ancestor of a merge is chosen.
namespace Codice.CM.Common
{
    public enum MergeStrategy
    {
        Automatic,
        Manual,
        StrategyNoMergeTracking
    }
}
