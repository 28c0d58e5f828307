/*
 * Drives the multi-file semantic analysis of a merge, finding refactor groups such as code moved
 * between files. The static CalculateRefactorGroups runs a fixed pipeline: deleted conflict
 * candidates, added difference candidates, possible move contributors, multi-file differences,
 * refactor groups, and finally the differences of each group. Each stage feeds the next and shares
 * one comparer setting, tree cache and content reader. It returns early when cancelled or when a
 * stage finds nothing. The instance keeps the results in fields for later lookups by conflict and
 * clears them all to null if the run was cancelled.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Difference = Codice.CM.Common.Merge.Difference;
using DiffChanged = Codice.CM.Common.Merge.DiffChanged;
using Codice.CM.Common.Serialization;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.MultiFile;
using static Codice.CM.SemanticMerge.TextComparer;

using Codice.LogWrapper;
using Codice.Tree;
using Codice.Utils;

using Plastic = PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    class SemanticMergeMultifileCalculator
    {
        internal List<RefactorGroup> RefactorGroups
        {
            get { return mRefactorGroups; }
        }

        internal MergeItems Items
        {
            get { return mMergeItems; }
        }

        /// <summary>
        /// Created once per calculator, so cancelling it affects any current or later
        /// CalculateRefactorGroups run on this instance.
        /// </summary>
        readonly CancelToken mCancelToken = new CancelToken();

        internal CancelToken CancelToken
        {
            get { return mCancelToken; }
        }

        /// <summary>
        /// Looks up the conflict's item id first. The id is -1 when no calculation has completed or
        /// the conflict was never registered.
        /// </summary>
        internal SemanticDiffInfoPair GetRefactorGroupMultiFileDiffs(
            Codice.CM.Common.Merge.MergeConflict mergeConflict)
        {
            return RefactorGroupConflictsCalculator.GetRefactorGroupMultiFileDiffs(
                mRefactorGroups,
                mRefactorGroupMultiFileDiffs,
                GetConflictItemId(mMergeItems, mergeConflict));
        }

        /// <summary>
        /// Fresh containers are created on each call, so results from a previous run are discarded
        /// before the new one starts.
        /// </summary>
        internal void CalculateRefactorGroups(
            MergeSource mergeSource,
            MergeResult mergeResult)
        {
            mMergeItems = new MergeItems();
            mRefactorGroups = new List<RefactorGroup>();
            mRefactorGroupMultiFileDiffs = new Dictionary<RefactorGroup, SemanticDiffInfoPair>();

            CalculateRefactorGroups(
                mergeSource,
                mergeResult,
                mMergeItems,
                mRefactorGroups,
                mRefactorGroupMultiFileDiffs,
                mCancelToken);

            // An early return for lack of candidates still counts as finished, which leaves the
            // fields as empty but non-null collections.
            if (!mCancelToken.IsCancelled())
            {
                mLog.Debug("Finished");
                return;
            }

            mLog.Debug("Cancelled");

            // After a cancel all three fields are null, so callers must handle null RefactorGroups
            // and Items.
            mMergeItems = null;
            mRefactorGroups = null;
            mRefactorGroupMultiFileDiffs = null;
        }

        /// <summary>
        /// Fills the passed-in collections in place rather than returning results, so the instance
        /// method owns them.
        /// </summary>
        static void CalculateRefactorGroups(
            MergeSource mergeSource,
            MergeResult mergeResult,
            MergeItems mergeItems,
            List<RefactorGroup> refactorGroups,
            Dictionary<RefactorGroup, SemanticDiffInfoPair> refactorGroupMultiFileDiffs,
            CancelToken cancelToken)
        {
            // Runs only with exactly one common ancestor changeset. With none or several, nothing
            // is calculated and the collections stay empty.
            if (mergeResult.AncestorCsetIds.Length == 0 ||
                mergeResult.AncestorCsetIds.Length > 1)
                return;

            if (cancelToken.IsCancelled())
                return;

            // This single settings instance is handed to every comparison stage below.
            TextComparer.Settings textComparerSettings = new TextComparer.Settings(
                4,
                false);

            mLog.Debug("Calculating deleted and added conflict candidates");

            // Starts empty and is passed into the deleted-candidates step; its Count is checked
            // later together with the added differences.
            Dictionary<Language, AddedConflictCandidates> addedConflictCandidatesByLanguage =
                 new Dictionary<Language, AddedConflictCandidates>();

            // One tree cache shared by all stages, so any revision is downloaded and parsed at
            // most once per run.
            ContributorTreeNodes contributorTreeNodes = new ContributorTreeNodes();

            // Reads every revision from the merge source's repository.
            IGetRevisionContent getRevisionContent = new GetRevisionContent(
                mergeSource.repInfo.GetRepSpec ());

            Dictionary<Language, DeletedConflictCandidates> deletedConflictCandidatesByLanguage =
                DeletedConflictCandidatesCalculator.CalculateByLanguage(
                    mergeResult.ResultConflicts,
                    textComparerSettings,
                    addedConflictCandidatesByLanguage,
                    contributorTreeNodes,
                    getRevisionContent,
                    cancelToken);

            if (cancelToken.IsCancelled())
                return;

            // Without deleted candidates there is nothing to pair with added code, so the later
            // stages are skipped.
            if (deletedConflictCandidatesByLanguage.Count == 0)
            {
                mLog.Debug("There are no deleted conflict candidates");
                return;
            }

            mLog.Debug("Calculating added difference candidates");

            List<Difference> dstAdds;
            List<Difference> dstModifies;

            // Compares the ancestor changeset with the destination changeset to find what the
            // destination added or changed since the ancestor.
            GetDstChanges(
                mergeSource.repInfo,
                mergeResult.AncestorCsetIds[0],
                mergeSource.dstCsetId,
                out dstAdds,
                out dstModifies);

            // Source adds and modifies come straight from the merge result, with xlink changes
            // left out.
            Dictionary<Language, AddedDifferenceCandidates> addedDifferenceCandidatesByLanguage =
                AddedDifferenceCandidatesCalculator.CalculateByLanguage(
                    GetSrcAdds(mergeResult.ResultConflicts.AddsToApply),
                    GetSrcModifies(mergeResult.ResultConflicts.FilesModifiedOnSource),
                    dstAdds,
                    dstModifies,
                    textComparerSettings,
                    deletedConflictCandidatesByLanguage,
                    contributorTreeNodes,
                    getRevisionContent,
                    cancelToken);

            if (cancelToken.IsCancelled())
                return;

            if (addedConflictCandidatesByLanguage.Count == 0 &&
                addedDifferenceCandidatesByLanguage.Count == 0)
            {
                mLog.Debug("There are no added conflict and difference candidates");
                return;
            }

            mLog.Debug("Calculating possible move contributors");

            // Returns null when cancelled, which the check right after catches before anything
            // uses the map.
            Dictionary<Language, List<MergeMoveContributor>> possibleMoveContributorsByLanguage =
                PossibleMoveContributorsCalculator.CalculateByLanguage(
                    deletedConflictCandidatesByLanguage,
                    addedConflictCandidatesByLanguage,
                    addedDifferenceCandidatesByLanguage,
                    contributorTreeNodes,
                    mergeItems,
                    getRevisionContent,
                    cancelToken);

            if (cancelToken.IsCancelled())
                return;

            mLog.Debug("Calculating multi-file differences");

            List<SemanticDiffInfoPair> allMultiFileDiffs = new List<SemanticDiffInfoPair>();

            RefactorGroupConflictsCalculator.CalculateMultiFileDiffsByLanguage(
                allMultiFileDiffs,
                possibleMoveContributorsByLanguage,
                textComparerSettings,
                cancelToken);

            if (cancelToken.IsCancelled())
                return;

            mLog.Debug("Calculating refactor groups");

            // Turns the multi-file differences into groups, each group keyed by declaration item
            // descriptors.
            RefactorGroupConflictsCalculator.CalculateRefactorGroups(
                refactorGroups,
                allMultiFileDiffs,
                new DeclarationItemDescriptor(),
                cancelToken);

            if (cancelToken.IsCancelled())
                return;

            if (refactorGroups.Count == 0)
            {
                mLog.Debug("There are no refactor groups");
                return;
            }

            mLog.Debug("Calculating multi-file differences for refactor groups");

            // Stores, per refactor group, the differences later returned by
            // GetRefactorGroupMultiFileDiffs.
            RefactorGroupConflictsCalculator.CalculateMultiFileDiffsForRefactorGroups(
                refactorGroupMultiFileDiffs,
                possibleMoveContributorsByLanguage,
                refactorGroups,
                textComparerSettings,
                cancelToken);
        }

        /// <summary>
        /// Despite its name, srcCsetId receives the ancestor changeset id here.
        /// </summary>
        static void GetDstChanges(
            RepositoryInfo repInfo,
            long srcCsetId,
            long dstCsetId,
            out List<Difference> dstAdds,
            out List<Difference> dstModifies)
        {
            dstAdds = new List<Difference>();
            dstModifies = new List<Difference>();

            List<Codice.Client.Commands.ClientDiff> changesetDifferences =
                 Plastic.API.GetChangesetsDifferences(
                     repInfo,
                     srcCsetId,
                     dstCsetId);

            foreach (Codice.Client.Commands.ClientDiff diff in changesetDifferences)
            {
                // Only changes under the root mount are kept; xlink changes are dropped as well.
                if (!diff.Mount.IsRoot)
                    continue;

                if (diff.Diff is DiffXlinkChanged)
                    continue;

                // Only Added and Changed differences are collected; every other status is ignored.
                if (diff.Diff.Status == Difference.DiffNodeStatus.Added)
                {
                    dstAdds.Add(diff.Diff);
                    continue;
                }

                if (diff.Diff.Status == Difference.DiffNodeStatus.Changed)
                {
                    dstModifies.Add(diff.Diff);
                    continue;
                }
            }
        }

        /// <summary>
        /// Takes the source difference of each file conflict, skipping xlink changes.
        /// </summary>
        static List<Difference> GetSrcModifies(MergeConflictArray fileConflictList)
        {
            List<Difference> srcModifies = new List<Difference>();

            foreach (FileConflict fileConflict in fileConflictList)
            {
                if (fileConflict.Src is DiffXlinkChanged)
                    continue;

                srcModifies.Add(fileConflict.Src);
            }

            return srcModifies;
        }

        /// <summary>
        /// Copies the pending adds, leaving out xlink changes.
        /// </summary>
        static List<Difference> GetSrcAdds(List<DiffChanged> addsToApply)
        {
            List<Difference> srcAdds = new List<Difference>();

            foreach (DiffChanged diffChanged in addsToApply)
            {
                if (diffChanged is DiffXlinkChanged)
                    continue;

                srcAdds.Add(diffChanged);
            }

            return srcAdds;
        }

        static long GetConflictItemId(
            MergeItems mergeItems,
            Codice.CM.Common.Merge.MergeConflict mergeConflict)
        {
            long excludeConflictId;

            // mergeItems is null before any run or after a cancelled one.
            if (mergeItems != null &&
                mergeItems.TryGetConflictItemId(mergeConflict, out excludeConflictId))
                return excludeConflictId;

            return -1;
        }

        MergeItems mMergeItems;
        List<RefactorGroup> mRefactorGroups;
        Dictionary<RefactorGroup, SemanticDiffInfoPair> mRefactorGroupMultiFileDiffs;

        static readonly ILog mLog = LogManager.GetLogger("SemanticMergeMultifileCalculator");

        /// <summary>
        /// Reads revision content through Plastic.API for the repository given at construction,
        /// writing it into the temporary file the caller supplies.
        /// </summary>
        class GetRevisionContent : IGetRevisionContent
        {
            readonly RepositorySpec mRepSpec;

            internal GetRevisionContent(RepositorySpec repSpec)
            {
                mRepSpec = repSpec;
            }

            void IGetRevisionContent.WriteToTemporaryFile(
                RevisionInfo revInfo, string tmpFile)
            {
                Plastic.API.GetRevisionDataToFile(
                    mRepSpec, revInfo, tmpFile);
            }
        }
    }
}
