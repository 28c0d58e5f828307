/*
 * Conflict resolutions: keep either side or both, rename, several merge variants, change position,
 * or discard.
 */
namespace Codice.CM.SemanticMerge
{
    public enum ResolveConflictAction
    {
        KeepSource,
        KeepDestination,
        KeepBoth,
        Rename,
        Merge,
        AutoMerge,
        TwoWayMerge,
        MergeTextFile,
        ChangePosition,
        Discard
    }
}
