/*
 * A merge counts as in progress exactly when a pending merge link is given.
 */
using Codice.CM.Common.Merge;

namespace PlasticGui.Help.Conditions
{
    public static class MergeInProgressCondition
    {
        internal static bool Evaluate(PendingMergeLink pendingMergeLink)
        {
            return pendingMergeLink != null;
        }
    }
}
