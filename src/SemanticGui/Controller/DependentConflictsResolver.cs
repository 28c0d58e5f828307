/*
 * Resolves move-versus-delete conflicts automatically from deletions already applied in earlier
 * resolved conflicts. Each call rebuilds caches of declaration Ids whose deletion was kept on the
 * source or the destination side. It then resolves at most one pending MoveSourceDeleteConflict
 * whose other side refers to such a declaration, adding it to a list that keeps growing across
 * calls.
 */
using System;
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge.Gui.Controller
{
    internal class DependentConflictsResolver
    {
        /// <summary>
        /// Returns the field's list itself, so it also shows conflicts resolved by later calls.
        /// </summary>
        internal List<Conflict> AutomaticallySolvedConflicts
        {
            get { return mSolvedConflicts; }
        }

        /// <summary>
        /// Returns true right after resolving one conflict and false when none match, so resolving
        /// several conflicts takes repeated calls.
        /// </summary>
        internal bool ResolveConflictsFromPreviousSolvedConflicts(MergeController mergeController)
        {
            Dictionary<long, Difference> srcAppliedDeletedDiffs;
            Dictionary<long, Difference> dstAppliedDeletedDiffs;

            GetAppliedDeletedDifferencesCaches(
                mergeController.MergeSource.PreviousSolvedConflicts,
                out srcAppliedDeletedDiffs, out dstAppliedDeletedDiffs);

            foreach (Conflict currentConflict in mergeController.MergeResult.Conflicts)
            {
                if (currentConflict.IsResolved()) 
                    continue;

                if (!(currentConflict is MoveSourceDeleteConflict))
                    continue;

                // A source change on a declaration whose deletion was already applied on the
                // destination side is settled by keeping destination. The symmetric case below
                // keeps source.
                if (dstAppliedDeletedDiffs.ContainsKey(currentConflict.SrcDiff.Declaration.Id))
                {
                    mergeController.ResolveConflict(currentConflict, ResolveConflictAction.KeepDestination, null);
                    mSolvedConflicts.Add(currentConflict);
                    return true;
                }

                if (srcAppliedDeletedDiffs.ContainsKey(currentConflict.DstDiff.Declaration.Id))
                {
                    mergeController.ResolveConflict(currentConflict, ResolveConflictAction.KeepSource, null);
                    mSolvedConflicts.Add(currentConflict);
                    return true;
                }
            }
            return false;
        }

        static void GetAppliedDeletedDifferencesCaches(
            List<Conflict> previousSolvedConflicts,
            out Dictionary<long, Difference> srcAppliedDeletedDiffs,
            out Dictionary<long, Difference> dstAppliedDeletedDiffs)
        {
            srcAppliedDeletedDiffs = new Dictionary<long, Difference>();
            dstAppliedDeletedDiffs = new Dictionary<long, Difference>();

            // A conflict goes into at most one cache, because the continue skips the destination
            // check once a source deletion matched. A repeated Id overwrites the earlier entry
            // instead of throwing.
            foreach (Conflict previousSolvedConflict in previousSolvedConflicts)
            {
                if (previousSolvedConflict.SrcDiff.Type == DifferenceType.Deleted &&
                    previousSolvedConflict.ConflictResolutionOption ==
                    ResolveConflictAction.KeepSource) //the delete's been applied
                {
                    srcAppliedDeletedDiffs[previousSolvedConflict.SrcDiff.Declaration.Id] =
                        previousSolvedConflict.SrcDiff;
                    continue;
                }

                if (previousSolvedConflict.DstDiff.Type == DifferenceType.Deleted &&
                    previousSolvedConflict.ConflictResolutionOption ==
                    ResolveConflictAction.KeepDestination) //the delete's been applied
                {
                    dstAppliedDeletedDiffs[previousSolvedConflict.DstDiff.Declaration.Id] =
                        previousSolvedConflict.DstDiff;
                    continue;
                }
            }
        }
        List<Conflict> mSolvedConflicts = new List<Conflict>();
    }
}
