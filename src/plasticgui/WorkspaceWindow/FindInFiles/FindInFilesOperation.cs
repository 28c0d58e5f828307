/*
 * Runs a find-in-files search over diff entries without blocking the caller, and reports its
 * progress and outcome through IFindInFilesResults. StartOperation records feature use, creates a
 * cancellation source and a fresh Finder, and then calls RunFindInFiles. RunFindInFiles picks the
 * entries, calls FindStarted, and runs Finder.Find through a thread waiter. While the search runs,
 * the waiter pushes status updates; once it ends, the waiter reports either finished or canceled.
 * StopOperation cancels the token and waits for the finder's completion source, so a new search
 * can start only after the old one has stopped.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.EventTracking;

namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public class FindInFilesOperation
    {
        public Finder Finder { get { return mFinder; } }

        /// <summary>
        /// The null check is needed because StopOperation disposes the source and clears this
        /// field.
        /// </summary>
        public void Dispose()
        {
            if (mCancellationTokenSource != null)
                mCancellationTokenSource.Dispose();
        }

        public void StartOperation(
            GetFiles.IGetDiffViewEntries getDiffViewEntries,
            FindInFilesOptions options,
            DiffViewManager diffViewManager,
            IFindInFilesResults findInFilesResults)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.EventTracking.GetEventCloudOrganization.Default(),
                "find in files");

            // Each start gets a new source; any source left from an earlier start is replaced
            // without being disposed here.
            mCancellationTokenSource = new CancellationTokenSource();

            mFinder = new Finder();
            RunFindInFiles(mFinder, mCancellationTokenSource.Token, getDiffViewEntries,
                options, diffViewManager, findInFilesResults);
        }

        /// <summary>
        /// Returns at once if no search was started or if it has already been stopped. mFinder and
        /// mCancellationTokenSource are set together in StartOperation, so a non-null finder means
        /// the source exists too.
        /// </summary>
        public async Task StopOperation()
        {
            if (mFinder == null)
                return;

            // The token was already handed to Finder.Find, so cancelling is what makes the search
            // throw at its next check.
            mCancellationTokenSource.Cancel();

            mCancellationTokenSource.Dispose();
            mCancellationTokenSource = null;

            // Waits until Find has left its try/finally, which sets this result even when the
            // search ends by throwing.
            if (mFinder.IsFinishedTaskCompletionSource != null)
                await mFinder.IsFinishedTaskCompletionSource.Task;

            mFinder = null;
        }

        static void RunFindInFiles(
            Finder finder,
            CancellationToken cancelToken,
            GetFiles.IGetDiffViewEntries getDiffViewEntries,
            FindInFilesOptions options,
            DiffViewManager diffViewManager,
            IFindInFilesResults findInFilesResults)
        {
            // Entries are picked by GetFiles.ToSearch from the options before anything is
            // reported, so FindStarted fires only after that selection succeeds.
            List<DiffViewEntry> entriesToSearch = GetFiles.ToSearch(
                getDiffViewEntries, options);

            findInFilesResults.FindStarted(options);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(100);
            waiter.Execute(
                delegate
                {
                    finder.Find(
                        options,
                        entriesToSearch,
                        new GetTextFile(diffViewManager),
                        cancelToken);
                },
                delegate
                {
                    // Cancellation surfaces as OperationCanceledException from
                    // ThrowIfCancellationRequested. That case reports whatever results were
                    // gathered so far. Any other exception is displayed, and then neither
                    // FindFinished nor FindCanceled is called.
                    if (waiter.Exception != null)
                    {
                        if (waiter.Exception is System.OperationCanceledException)
                        {
                            findInFilesResults.FindCanceled(finder.Results);
                        }
                        else
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                        }
                        return;
                    }

                    findInFilesResults.FindFinished(finder.Results, finder.Status);
                },
                delegate
                {
                    // The third delegate passes finder.Status to UpdateStatus. Status is a struct,
                    // so each call gets a copy taken at that moment.
                    findInFilesResults.UpdateStatus(finder.Status);
                });
        }

        Finder mFinder;
        CancellationTokenSource mCancellationTokenSource;

        /// <summary>
        /// Progress counters that DoFind fills. CurrentFileIndex counts non-null entries reached so
        /// far, so with 10 entries it reads 3 after the third one. MatchingLineCount adds one per
        /// match found, and MatchingFileCount adds one per entry with any match.
        /// </summary>
        public struct FindStatus
        {
            public int CurrentFileIndex;
            public int TotalFiles;
            public string CurrentPath;
            public int MatchingLineCount;
            public int MatchingFileCount;
        }

        /// <summary>
        /// Callbacks in order: FindStarted, then any number of UpdateStatus calls, then either
        /// FindFinished or FindCanceled.
        /// </summary>
        public interface IFindInFilesResults
        {
            void FindStarted(FindInFilesOptions options);
            void UpdateStatus(FindStatus status);
            void FindFinished(CodeReviewFindResults results, FindStatus status);
            void FindCanceled(CodeReviewFindResults results);
        }
    }
}
