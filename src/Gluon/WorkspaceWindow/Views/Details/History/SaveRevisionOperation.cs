/*
 * Downloads one history revision from the repository server into a local file on a background
 * thread, reporting progress to a panel. The work delegate gets an item handler, looks up the
 * revision's size, primes the progress tracker, and downloads. The periodic delegate turns the
 * connection's received-byte counter into progress. The completion delegate tops progress up to
 * the full file size, ends the progress display and shows any exception.
 */
using System;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Interfaces;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.Details.History
{
    public static class SaveRevisionOperation
    {
        public static void SaveRevision(RepositorySpec repSpec, string destinationPath, HistoryRevision revision, IUpdateProgress progressPanel)
        {
            // A null or empty destination returns before any progress is shown.
            if (string.IsNullOrEmpty(destinationPath))
                return;

            // Declared outside the delegates because the periodic update reads it. It stays null
            // until the background work assigns it.
            IItemHandler itemHandler = null;
            RevisionDownloadProgress downloadProgress = new RevisionDownloadProgress();

            progressPanel.ShowNoCancelableProgress();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            // Execute takes three delegates: the background work, the completion handler and the
            // periodic progress update.
            waiter.Execute(
                delegate
                {
                    itemHandler = CmConnection.Get().GetItemHandler(repSpec.Server);

                    RevisionInfo revInfo = itemHandler.GetRevisionInfo(
                        revision.RepId, revision.Id);
                    IBaseCommands commands = new BaseCommandsImpl();

                    downloadProgress.Initialize(itemHandler, destinationPath, revInfo.Size);

                    commands.DownloadRevisionToFile(itemHandler, repSpec, revInfo, destinationPath);
                },
                delegate
                {
                    // Progress is ended even when the download threw, and before the exception is
                    // displayed.
                    downloadProgress.End(progressPanel);

                    if (waiter.Exception == null)
                        return;
                    ExceptionsHandler.DisplayException(waiter.Exception);
                },
                delegate
                {
                    downloadProgress.UpdateProgress(itemHandler, progressPanel);
                });
        }

        /// <summary>
        /// Measures download progress as growth in the connection's received-byte counter since
        /// Initialize, not from the file itself.
        /// </summary>
        class RevisionDownloadProgress
        {
            internal void Initialize(
                IItemHandler itemHandler,
                string fileName,
                long fileSize)
            {
                // Baseline for the received-byte counter. Later readings subtract it to get the
                // bytes belonging to this download.
                mInitialRecvBytes = CmConnection.GetRecvBytes(itemHandler);

                mFileSize = fileSize;

                mProgress.SetTotals(fileSize, 1, 1);
                mProgress.SetCurrentFile(fileName);
            }

            internal void UpdateProgress(IItemHandler itemHandler, IUpdateProgress progressPanel)
            {
                // A zero baseline means Initialize has not run yet, so the update is skipped.
                if (mInitialRecvBytes == 0)
                    return;

                mDownloadedBytes = CmConnection.GetRecvBytes(itemHandler) - mInitialRecvBytes;
                // Only the increase since the last update is added. For example, baseline 1000,
                // counter 1600 and last 400 give 600 downloaded, so 200 is added.
                mProgress.AddDownloadedSize((long)(mDownloadedBytes - mLastDownloadedBytes));

                progressPanel.RefreshProgress(
                    mProgress,
                    UpdateProgressDataCalculator.CalculateProgressForRevisionDownload(mProgress));

                mLastDownloadedBytes = mDownloadedBytes;
            }

            internal void End(IUpdateProgress progressPanel)
            {
                // Adds whatever the periodic updates missed. For example, a file size of 5000 with
                // 4200 last reported adds 800, so the total reaches the file size.
                mProgress.AddDownloadedSize(mFileSize - (long)mLastDownloadedBytes);
                mProgress.AddDownloadedFile();

                progressPanel.RefreshProgress(
                    mProgress,
                    UpdateProgressDataCalculator.CalculateProgressForRevisionDownload(mProgress));

                progressPanel.EndProgress();
            }

            long mFileSize;

            ulong mInitialRecvBytes;

            ulong mDownloadedBytes;
            ulong mLastDownloadedBytes;

            UpdateProgress mProgress = new UpdateProgress();
        }
    }
}
