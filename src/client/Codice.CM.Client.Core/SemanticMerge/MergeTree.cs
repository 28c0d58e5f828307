/*
 * Finds the conflicts and pending operations of a three-way merge and collects them in one
 * SemanticMergeResult. The first FindMerge diffs base against each side and keeps both diff sets.
 * The second runs a fixed chain of searchers and filters, each given the same result object. It
 * fixes operation positions only when the fixer asks for it. The result is created with the
 * instance, and MergeResolver uses a new MergeTree per merge.
 */
using System;
using System.Collections.Generic;

using log4net;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class MergeTree
    {
        public SemanticMergeResult MergeResult
        {
            get { return mMergeResult; }
        }

        public DiffResult SrcDiffs
        {
            get { return mSrcDiffs; }
        }

        public DiffResult DstDiffs
        {
            get { return mDstDiffs; }
        }


        public void FindMerge(
            TreeNode baseTree,
            TreeNode srcTree,
            TreeNode dstTree,
            ManualMatches srcManualMatches,
            ManualMatches dstManualMatches,
            List<Conflict> previouslySolvedConflicts,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.MergeTree_GetSrcDiffs);
            // Each side is diffed against baseTree with its own manual matches. SrcDiffs and
            // DstDiffs stay null if only the second overload is called.
            mSrcDiffs = CalculateDiffs(baseTree, srcTree, srcManualMatches, textSettings, formatter);
            SemanticTimer.Get().StopTimer(SemanticTimer.Type.MergeTree_GetSrcDiffs);

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.MergeTree_GetDstDiffs);
            mDstDiffs = CalculateDiffs(baseTree, dstTree, dstManualMatches, textSettings, formatter);
            SemanticTimer.Get().StopTimer(SemanticTimer.Type.MergeTree_GetDstDiffs);

            FindMerge(srcTree, dstTree,
                mSrcDiffs, mDstDiffs,
                previouslySolvedConflicts);
        }

        public void FindMerge(
            TreeNode srcTree,
            TreeNode dstTree,
            DiffResult srcDiffs,
            DiffResult dstDiffs,
            List<Conflict> previouslySolvedConflicts)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.MergeTree_FindMerge);

            CycleMoveConflictsSearcher cycleSearcher =
                new CycleMoveConflictsSearcher(mMergeResult);
            cycleSearcher.FindCycleMoveConflicts(srcDiffs, dstDiffs, srcTree, dstTree);

            ConflictNamesSearcher nameSearcher =
                new ConflictNamesSearcher(mMergeResult);
            nameSearcher.FindConflicts(srcDiffs, dstDiffs, srcTree, dstTree);

            NodeConflictsSearcher nodeSearcher = new NodeConflictsSearcher(mMergeResult);
            nodeSearcher.FindConflicts(srcDiffs, dstDiffs);

            // The change/delete search runs twice with the sides swapped: true on the source-first
            // pass, false on the mirrored one.
            ChangeDeleteConflictsSearcher searcher =
                new ChangeDeleteConflictsSearcher(mMergeResult);
            searcher.FindChangesOnDelete(
                srcDiffs, dstDiffs, srcTree, dstTree, true);
            searcher.FindChangesOnDelete(
                dstDiffs, srcDiffs, dstTree, srcTree, false);

            OperationsToApplyFilter applyFilter = new OperationsToApplyFilter(mMergeResult);
            // Operations to apply come from the source diffs, filtered with the previously solved
            // conflicts. Operations already applied come from the destination diffs.
            applyFilter.CalculateOperationsToApply(srcDiffs, previouslySolvedConflicts);
            applyFilter.FilterConflictsAndOperationsUnderAddInConflict(srcTree, dstTree);

            OperationsAppliedFilter appliedFilter = new OperationsAppliedFilter(mMergeResult);
            appliedFilter.CalculateOperationsApplied(dstDiffs);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.MergeTree_FindMerge);

            // Position fixing is timed apart from the rest and skipped when nothing needs fixing.
            // CleanUnnecessaryMovesToApply runs only after a fix.
            OperationsToApplyPositionsFixer fixer = new OperationsToApplyPositionsFixer(
                mMergeResult, dstDiffs);
            if (!fixer.NeedFixPositions ())
                return;

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.MergeTree_FixPositions);
            fixer.FixPositions ();

            applyFilter.CleanUnnecessaryMovesToApply();
            SemanticTimer.Get().StopTimer(SemanticTimer.Type.MergeTree_FixPositions);
        }

        /// <summary>
        /// Callers pass the base tree as srcTree and one side as dstTree.
        /// </summary>
        static DiffResult CalculateDiffs(
            TreeNode srcTree, TreeNode dstTree, ManualMatches manualMatches,
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            DiffTree diffTree = new DiffTree(srcTree, dstTree,
                textSettings, formatter, manualMatches);
            diffTree.Diff();
            return diffTree.Differences;
        }

        SemanticMergeResult mMergeResult = new SemanticMergeResult();

        DiffResult mSrcDiffs;
        DiffResult mDstDiffs;
    }
}
