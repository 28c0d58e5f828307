/*
 * Reports whether a conflict was resolved by keeping a deleted side: KeepDestination with a
 * deleted destination diff or KeepSource with a deleted source diff gives true, anything else
 * false.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public static class ConflictExtensionMethods
    {
        public static bool IsResolvedKeepingDeleted(Conflict conflict)
        {
            ResolveConflictAction resolveOption = conflict.ConflictResolutionOption;
            DifferenceType typeSource = conflict.SrcDiff.Type;
            DifferenceType typeTarget = conflict.DstDiff.Type;

            if (resolveOption == ResolveConflictAction.KeepDestination &&
                typeTarget == DifferenceType.Deleted)
            {
                return true;
            }

            if (resolveOption == ResolveConflictAction.KeepSource &&
                typeSource == DifferenceType.Deleted)
            {
                return true;
            }

            return false;
        }
    }
}
