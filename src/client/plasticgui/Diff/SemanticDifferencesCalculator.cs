using System.Collections.Generic;
using System.IO;
using System.Text;

using Codice;
using Codice.CM.Client.Differences;
using Codice.CM.Common;
using Codice.CM.SemanticMerge;
using Codice.CM.SemanticMerge.MultiFile;
using static Codice.CM.SemanticMerge.TextComparer;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common.EventTracking;
using Codice.LogWrapper;
using Codice.Tree;
using Codice.Utils;
using PlasticGui;

namespace PlasticGui.Diff.Semantic
{
    /// <summary>
    /// Computes cross-file refactor groups for a difference set, plus the multi-file semantic diff
    /// of each group.
    /// </summary>
    public class SemanticDifferencesCalculator
    {
        public List<RefactorGroup> RefactorGroups { get { return mRefactorGroups; } }

        public CancelToken CancelToken { get { return mProgress.CancelToken; } }

        public SemanticDifferencesCalculator(
            DiffViewDifferencesSet differenceSet,
            IDiffViewDataProvider dataProvider,
            IBigFileChecker bigFileChecker,
            IPreviewGeneratorFactory previewGeneratorFactory,
            Encoding encoding,
            ProgressStatus progress)
        {
            mDifferencesSet = differenceSet;
            mFilesDownloader = new FilesDownloader(
                dataProvider, bigFileChecker, previewGeneratorFactory);
            mEncoding = encoding;
            mProgress = progress;
        }

        /// <summary>
        /// Recomputes everything on each call and clears earlier downloads. A cancelled run leaves
        /// both results null.
        /// </summary>
        public void CalculateRefactorGroups()
        {
            mRefactorGroups = new List<Codice.CM.SemanticMerge.MultiFile.RefactorGroup>();
            mRefactorGroupMultiFileDiffs = new Dictionary<RefactorGroup, SemanticDiffInfo>();
            mFilesDownloader.Clear();

            CalculateRefactorGroups(
                mFilesDownloader, mDifferencesSet, mEncoding,
                mRefactorGroups, mRefactorGroupMultiFileDiffs,
                mProgress);

            // Without cancellation the results stay as lists even when the download failed, in
            // which case they are empty.
            if (!IsCancelled(mProgress))
                return;

            mRefactorGroups = null;
            mRefactorGroupMultiFileDiffs = null;
        }

        public SemanticDiffInfo GetRefactorGroupMultiFileDiffs(RefactorDifferencesSet refactorDiffsSet)
        {
            // Uses the set's first entry, so the set must hold at least one entry.
            return GetRefactorGroupMultiFileDiffs(
                DiffViewEntryUtils.GetEntries(refactorDiffsSet)[0]);
        }

        public SemanticDiffInfo GetRefactorGroupMultiFileDiffs(DiffViewEntry entry)
        {
            // Passes the current fields, which are null before the first calculation and after a
            // cancelled one.
            return RefactorGroupDifferencesCalculator.GetRefactorGroupMultiFileDiffs(
                mRefactorGroups, mRefactorGroupMultiFileDiffs,
                DiffViewEntryUtils.GetItemIdFromEntry(entry));
        }

        public SemanticDiffInfo GetRefactorGroupMultiFileDiffs(long itemId)
        {
            return RefactorGroupDifferencesCalculator.GetRefactorGroupMultiFileDiffs(
                mRefactorGroups, mRefactorGroupMultiFileDiffs, itemId);
        }

        /// <summary>
        /// Stages run in order: download, per-file diffs that collect move contributors, multi-file
        /// diffs, grouping, then a diff for each group. Each later stage consumes the output of the
        /// one before. Cancellation is checked after every stage, and completion is reported after
        /// each stage.
        /// </summary>
        static void CalculateRefactorGroups(
            FilesDownloader filesDownloader,
            DiffViewDifferencesSet differencesSet,
            Encoding encoding,
            List<RefactorGroup> refactorGroups,
            Dictionary<RefactorGroup, SemanticDiffInfo> refactorGroupMultiFileDiffs,
            ProgressStatus progress)
        {
            List<DiffViewEntry> diffViewEntries = GetDiffViewEntries(differencesSet);
            // With no semantic entries, completion is still reported so the progress display
            // finishes, unless the run was cancelled.
            if (diffViewEntries.Count == 0)
            {
                if (IsCancelled(progress))
                    return;

                NotifyCompletedProgress(progress);
                return;
            }

            // A failed download ends the run without reporting completion, and the output lists
            // stay empty.
            if (!filesDownloader.DownloadFiles(diffViewEntries, progress))
                return;

            Dictionary<Language, List<MoveContributor>> possibleMoveContributorsByLanguage =
                new Dictionary<Language, List<MoveContributor>>();

            // The same settings are passed to every stage, so all diffs are compared the same way.
            TextComparer.Settings textSettings =
                new TextComparer.Settings(SemanticTextComparerOptions.DefaultOptions, false);

            CalculatePossibleMoveContributorsByLanguage(
                filesDownloader, differencesSet, encoding,
                possibleMoveContributorsByLanguage,
                diffViewEntries, textSettings, progress);

            if (IsCancelled(progress))
                return;

            List<SemanticDiffInfo> filteredMultiFileDiffs = new List<SemanticDiffInfo>();

            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsByLanguage(
                filteredMultiFileDiffs,
                possibleMoveContributorsByLanguage,
                textSettings,
                GetCancelToken(progress));

            if (IsCancelled(progress))
                return;

            NotifyCompletedProgress(progress);

            RefactorGroupDifferencesCalculator.CalculateRefactorGroups(
                refactorGroups, filteredMultiFileDiffs, new DeclarationItemDescriptor(),
                GetCancelToken(progress));

            if (IsCancelled(progress))
                return;

            NotifyCompletedProgress(progress);

            RefactorGroupDifferencesCalculator.CalculateMultiFileDiffsForRefactorGroups(
                refactorGroupMultiFileDiffs, possibleMoveContributorsByLanguage,
                refactorGroups, textSettings, GetCancelToken(progress));

            if (IsCancelled(progress))
                return;

            NotifyCompletedProgress(progress);
        }

        static void CalculatePossibleMoveContributorsByLanguage(
            FilesDownloader filesDownloader,
            DiffViewDifferencesSet differencesSet,
            Encoding encoding,
            Dictionary<Language, List<MoveContributor>> possibleMoveContributors,
            List<DiffViewEntry> entries,
            TextComparer.Settings textSettings,
            ProgressStatus progress)
        {
            if (IsCancelled(progress))
                return;

            NotifyDiffTotalProgress(progress);

            for (int i = 0; i < entries.Count; ++i)
            {
                if (IsCancelled(progress))
                    return;

                if (DiffViewEntryUtils.IsEqualOrDirectory(entries[i]))
                    continue;

                LanguageInfo languageInfo = LanguageInfo.GetLanguageInfo(entries[i].Path);

                if (languageInfo.Language == Language.Unsupported)
                    continue;

                SemanticDiffInfo currentDiffInfo = CalculateDifferences(
                    filesDownloader,
                    entries[i],
                    encoding,
                    languageInfo,
                    textSettings);

                if (currentDiffInfo == null)
                    continue;

                // Only files with added or deleted declarations can take part in a move across
                // files. Changed-only files are skipped.
                if (!AreThereAddedOrDeleted(currentDiffInfo))
                    continue;

                AddPossibleMoveContributor(
                    differencesSet,
                    possibleMoveContributors,
                    languageInfo.Language,
                    entries[i],
                    currentDiffInfo.SrcTree,
                    currentDiffInfo.DstTree);

                // Work done advances only when a contributor is added; skipped files do not count.
                NotifyCurrentProgress(progress);
            }

            if (IsCancelled(progress))
                return;

            NotifyCompletedProgress(progress);
        }

        static SemanticDiffInfo CalculateDifferences(
            FilesDownloader filesDownloader,
            DiffViewEntry entry,
            Encoding encoding,
            LanguageInfo languageInfo,
            TextComparer.Settings textSettings)
        {
            // Both sides must be in DownloadedData, or the dictionary indexer throws
            // KeyNotFoundException.
            string fileXPath = filesDownloader.DownloadedData[entry.Left];
            string fileYPath = filesDownloader.DownloadedData[entry.Right];

            return XDiffGui.Semantic.SemanticDiffInfoCalculator.CalculateDifferences(
                ReadFile(fileXPath, encoding),
                ReadFile(fileYPath, encoding),
                languageInfo, textSettings);
        }

        static void AddPossibleMoveContributor(
            DiffViewDifferencesSet differencesSet,
            Dictionary<Language, List<MoveContributor>> possibleMoveContributors,
            Language language, DiffViewEntry entry, TreeNode srcTree, TreeNode dstTree)
        {
            // The moved entry is null when the item does not appear in Moved.
            MoveContributor moveContributor = MoveContributorBuilder.Build(
                entry,
                GetMovedEntryFromEntry(differencesSet, entry),
                srcTree, dstTree);

            List<MoveContributor> moveContributors;

            if (!possibleMoveContributors.TryGetValue(language, out moveContributors))
            {
                moveContributors = new List<MoveContributor>();
                possibleMoveContributors.Add(language, moveContributors);
            }

            moveContributors.Add(moveContributor);
        }

        /// <summary>
        /// Linear search by item id that returns the first match, or null.
        /// </summary>
        static MovedCodeReviewEntry GetMovedEntryFromEntry(
            DiffViewDifferencesSet differencesSet, DiffViewEntry entry)
        {
            long itemId = DiffViewEntryUtils.GetItemIdFromEntry(entry);

            foreach (MovedCodeReviewEntry moved in differencesSet.Moved)
            {
                if (DiffViewEntryUtils.GetItemIdFromEntry(moved) == itemId)
                    return moved;
            }

            return null;
        }

        static List<DiffViewEntry> GetDiffViewEntries(DiffViewDifferencesSet diffSet)
        {
            List<DiffViewEntry> result = new List<DiffViewEntry>();

            foreach (DiffViewEntry entry
                in DiffViewEntryUtils.GetEntries(diffSet, false))
            {
                if (DiffViewEntryUtils.IsEqualOrDirectory(entry))
                    continue;

                if (!LanguageInfo.IsSemantic(entry.Path))
                    continue;

                result.Add(entry);
            }

            return result;
        }

        static bool AreThereAddedOrDeleted(
            SemanticDiffInfo diffs)
        {
            return diffs.DiffResult.Added.Count > 0 || diffs.DiffResult.Deleted.Count > 0;
        }

        static string ReadFile(string fileName, Encoding encoding)
        {
            // A null encoding falls back to Encoding.Default.
            using (StreamReader reader = new StreamReader(
                fileName, encoding != null ? encoding : Encoding.Default))
            {
                return reader.ReadToEnd();
            }
        }

        static void NotifyCompletedProgress(ProgressStatus progress)
        {
            progress.CompleteWork(
                PlasticLocalization.GetString(PlasticLocalization.Name.SemanticDifferencesCalculated));
        }

        static void NotifyDiffTotalProgress(ProgressStatus progress)
        {
            progress.SetStatusMessage(
                PlasticLocalization.GetString(PlasticLocalization.Name.ProcessingDifferences));
        }

        static void NotifyCurrentProgress(ProgressStatus progress)
        {
            progress.IncremetWorkDone();
        }

        static CancelToken GetCancelToken(ProgressStatus progress)
        {
            // A null progress gives no cancel token, and IsCancelled then reports false.
            if (progress == null)
                return null;

            return progress.CancelToken;
        }

        static bool IsCancelled(ProgressStatus progress)
        {
            if (progress == null)
                return false;

            return progress.IsCancelled();
        }

        readonly DiffViewDifferencesSet mDifferencesSet;
        readonly ProgressStatus mProgress;
        readonly Encoding mEncoding;
        readonly FilesDownloader mFilesDownloader;

        /// <summary>
        /// Null until CalculateRefactorGroups runs, and null again after a cancelled run.
        /// </summary>
        List<RefactorGroup> mRefactorGroups;
        Dictionary<RefactorGroup, SemanticDiffInfo> mRefactorGroupMultiFileDiffs;
    }
}
