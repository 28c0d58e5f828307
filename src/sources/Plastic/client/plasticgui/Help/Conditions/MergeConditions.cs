/*
 * Builds the help conditions for the merge view from the merge type, the merge result, where
 * incoming changes were opened from, and two flags. Conflict counts and the recursive-merge check
 * read the merge result through helpers that return 0 or false when the result, or the part they
 * need, is null. The server-side flag is computed once before its condition is added. The other
 * values are read inside lambdas passed to SecureCondition.Add.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.Merge;
using Codice.CM.Common;
using Codice.CM.Common.Merge;

using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.Help.Conditions
{
    public static class MergeConditions
    {
        public static List<Condition> Get(
            EnumMergeType mergeType,
            MergeResult mergeResult,
            ShowIncomingChangesFrom from,
            bool mergeHasFinished,
            bool explainMergeAvailable)
        {
            List<Condition> result = new List<Condition>();

            SecureCondition.Add(
                "merge-conflicts-count",
                () => GetConflictsCount(mergeResult),
                result);

            SecureCondition.Add(
                "merge-directory-conflicts-count",
                () => GetDirectoryConflictsCount(mergeResult),
                result);

            SecureCondition.Add(
                "recursive-merge",
                () => IsRecursiveMerge(mergeResult),
                result);

            bool isServerSideMerge = IsServerSideMerge(mergeType);

            SecureCondition.Add(
                "server-side-merge",
                () => isServerSideMerge,
                result);

            SecureCondition.Add(
                "merge-finished",
                () => mergeHasFinished,
                result);

            SecureCondition.Add(
                "explain-merge-available",
                () => explainMergeAvailable,
                result);

            // At most one of the two incoming-changes conditions can be true, since both compare
            // the same value against different members.
            SecureCondition.Add(
                "incoming-changes-from-checkin",
                () => from == ShowIncomingChangesFrom.Checkin,
                result);

            SecureCondition.Add(
                "incoming-changes-from-update",
                () => from == ShowIncomingChangesFrom.Update,
                result);

            SecureCondition.Add(
                "is-incoming-merge",
                () => mergeType == EnumMergeType.IncomingMerge,
                result);

            return result;
        }

        static int GetConflictsCount(MergeResult mergeResult)
        {
            // A null result or null conflict set means there is nothing to report, so the count is
            // 0 and TotalConflictCount is not called.
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return 0;
            return TotalConflictCount.Get(mergeResult);
        }

        static int GetDirectoryConflictsCount(MergeResult mergeResult)
        {
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return 0;
            // Only unsolved directory conflicts are counted, so directory conflicts that are
            // already solved no longer raise this value.
            return mergeResult.ResultConflicts.
                GetUnsolvedDirectoryConflicts().Count;
        }

        static bool IsServerSideMerge(EnumMergeType mergeType)
        {
            return MergeTypeClassifier.IsMergeTo(mergeType);
        }

        static bool IsRecursiveMerge(MergeResult mergeResult)
        {
            if (mergeResult == null || mergeResult.AncestorCsetIds == null)
                return false;

            // More than one common ancestor changeset marks a recursive merge: two ancestor ids
            // give true, while a single id or none gives false.
            return mergeResult.AncestorCsetIds.Length > 1;
        }
    }
}
