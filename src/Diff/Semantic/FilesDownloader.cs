/*
 * Downloads the left and right contents of a list of diff entries through the data provider and
 * records each side's local file path in DownloadedData. DownloadFiles works in two passes: the
 * first queues a download for each side of every entry that is neither equal, a directory nor a
 * big file; DownloadAll then runs once; the second pass asks the provider for the resulting paths.
 * Cancellation is checked before and during both passes. A cancelled run returns false, and any
 * paths already stored stay in the dictionary. Results also build up across calls until Clear is
 * called.
 */
using System.IO;
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;

namespace PlasticGui.Diff.Semantic
{
    public class FilesDownloader
    {
        public Dictionary<CodeReviewData, string> DownloadedData
        {
            get { return mDownloadedData; }
        }

        public FilesDownloader(
            IDiffViewDataProvider dataProvider,
            IBigFileChecker bigFileChecker,
            IPreviewGeneratorFactory previewGeneratorFactory)
        {
            mDataProvider = dataProvider;
            mBigFileChecker = bigFileChecker;
            mPreviewGeneratorFactory = previewGeneratorFactory;
        }

        public void Clear()
        {
            mDownloadedData.Clear();
        }

        public bool DownloadFiles(
            IList<DiffViewEntry> entries, ProgressStatus progress)
        {
            // A null progress counts as not cancelled, so only a cancelled progress stops the run
            // here or inside the loops.
            if (IsCanceled(progress))
                return false;

            // Sets the status text and the total work to twice the entry count, so 10 entries give
            // a total of 20.
            NotifyDownloadTotalProgress(progress, entries.Count);

            // Remembers the skipped entries so the second pass does not ask the provider for files
            // that were never queued.
            HashSet<DiffViewEntry> entriesNotDownloaded =
                new HashSet<DiffViewEntry>();

            foreach (DiffViewEntry entry in entries)
            {
                if (IsCanceled(progress))
                    return false;

                NotifyCurrentProgress(progress);

                if (DiffViewEntryUtils.IsEqualOrDirectory(entry))
                {
                    entriesNotDownloaded.Add(entry);
                    continue;
                }

                string extension = Path.GetExtension(entry.Path);

                // If either side counts as a big file for this extension, the whole entry is
                // skipped, including its other side.
                if (IsDiffBigFile.Check(
                        entry.Left, extension, mBigFileChecker, mPreviewGeneratorFactory) ||
                    IsDiffBigFile.Check(
                        entry.Right, extension, mBigFileChecker, mPreviewGeneratorFactory))
                {
                    entriesNotDownloaded.Add(entry);
                    continue;
                }

                // These calls only queue the two sides. The transfer itself happens in DownloadAll
                // after the loop.
                Download(entry.Left, extension);
                Download(entry.Right, extension);
            }

            if (IsCanceled(progress))
                return false;

            // Must run after all sides are queued and before any GetDownloadedFile call, because
            // the paths are read only after this call.
            mDataProvider.DownloadAll();

            foreach (DiffViewEntry entry in entries)
            {
                if (IsCanceled(progress))
                    return false;

                if (entriesNotDownloaded.Contains(entry))
                    continue;

                // Keys are the CodeReviewData objects of each side, so a side that appears in
                // several entries keeps the path from its last assignment.
                mDownloadedData[entry.Left] = GetDownloadedFile(entry.Left);
                mDownloadedData[entry.Right] = GetDownloadedFile(entry.Right);
            }

            return true;
        }

        void Download(CodeReviewData data, string extension)
        {
            mDataProvider.DownloadFile(
                mPreviewGeneratorFactory,
                data.RepositorySpec,
                data.Revision,
                data.DataType,
                extension);
        }

        string GetDownloadedFile(CodeReviewData data)
        {
            return mDataProvider.GetDownloadedFile(
                data.RepositorySpec, data.Revision);
        }

        void NotifyCurrentProgress(ProgressStatus progress)
        {
            progress.IncremetWorkDone();
        }

        void NotifyDownloadTotalProgress(
            ProgressStatus progress, int total)
        {
            progress.SetStatusMessage(PlasticLocalization.GetString(
                PlasticLocalization.Name.DownloadingData));

            progress.SetTotalWork(total*2);
        }

        bool IsCanceled(ProgressStatus progress)
        {
            if (progress == null)
                return false;

            return progress.IsCancelled();
        }

        readonly IDiffViewDataProvider mDataProvider;
        readonly IBigFileChecker mBigFileChecker;
        readonly IPreviewGeneratorFactory mPreviewGeneratorFactory;

        /// <summary>
        /// Maps each downloaded side to the file path the provider returned. It is filled only by
        /// DownloadFiles and emptied only by Clear.
        /// </summary>
        readonly Dictionary<CodeReviewData, string>
            mDownloadedData = new Dictionary<CodeReviewData, string>();
    }
}
