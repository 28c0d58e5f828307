/*
 * Forces an update of paths that a normal update left in error. It first overwrites their local
 * contents with the revision recorded in the workspace tree, then runs a partial update over the
 * same paths. UpdateForced shows progress and runs UndoChanges on a waiter thread; its completion
 * callback hides progress and, unless an exception was raised, calls PerformUpdate, which runs the
 * partial update on a modal waiter. The errors from that update are joined with the unaffected
 * errors passed in and shown in the update report, where the user may ask to force again, which
 * re-enters UpdateForced.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Update;

using PlasticGui;
using PlasticGui.Gluon;
using PlasticGui.WorkspaceWindow;

using Codice.CM.Common;


namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class UpdateForcedOperation
    {
        /// <summary>
        /// All dependencies are stored as given; progress may be an instance an earlier update
        /// already filled, and it is what the refresh callback reads until UndoChanges replaces it.
        /// </summary>
        public UpdateForcedOperation(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            UpdateProgress progress,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgress = progress;
            mProgressControls = progressControls;
            mGuiMessage = guiMessage;
            mUpdateProgress = updateProgress;
            mUpdateReport = updateReport;
            mIncomingChangesUpdater = incomingChangesUpdater;
        }

        public void UpdateForced(List<string> updateForcedPaths,
            List<ErrorMessage> unaffectedErrors)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.UndoingChangedFiles));
            mUpdateProgress.ShowCancelableProgress();

            // Start time for the speed and remaining-time estimate computed on each progress
            // refresh.
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                () =>
                {
                    UndoChanges(updateForcedPaths);
                },
                () =>
                {
                    // Progress is closed before the exception check so the panel does not stay
                    // open after a failure.
                    mUpdateProgress.EndProgress();
                    mProgressControls.HideProgress();

                    // A failure while restoring files stops here and the partial update is not
                    // attempted.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(mGuiMessage, waiter.Exception);
                        return;
                    }

                    PerformUpdate(updateForcedPaths, unaffectedErrors);
                },
                () =>
                {
                    // The refresh delegate reads mProgress and does nothing while it is null.
                    if (mProgress == null)
                        return;

                    mUpdateProgress.RefreshProgress(
                        mProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            mWkInfo.ClientPath, mProgress, progressState));
                });
        }

        void UndoChanges(List<string> updateForcedPaths)
        {
            // A fresh counter, so the bar reflects only this restore and not the update that
            // produced the errors.
            mProgress = new UpdateProgress();

            IUpdateDownloader downloader = BuildUpdateDownloader.ForWorkspace(
                mWkInfo, CmConnection.Get().GetWorkspaceTreeHandler(),
                mProgress);

            foreach (string path in updateForcedPaths)
            {
                Codice.Client.Commands.WkTree.WorkspaceTreeNode node =
                    PlasticGui.Plastic.API.GetWorkspaceTree(mWkInfo, path);

                // Paths missing from the workspace tree, or without revision info, are skipped
                // without an error; they are still passed to the partial update afterward.
                if (node == null ||
                    node.RevInfo == null)
                    continue;

                downloader.DownloadFile(
                    node.RepSpec, node.RevInfo, path,
                    node.ItemFsProtection,
                    true);
            }

            // Called once after every path has been submitted, before control returns to the
            // completion callback.
            downloader.DownloadPending();
        }

        void PerformUpdate(List<string> updateForcedPaths,
            List<ErrorMessage> unaffectedErrors)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.UpdatingSelectedItems));

            // A modal waiter is used here, unlike the non-modal waiter used for the restore step.
            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            List<ErrorMessage> updateForcedErrors = null;
            waiter.Execute(
                () =>
                {
                    updateForcedErrors = PlasticGui.Plastic.API.PartialUpdate(mWkInfo, updateForcedPaths);
                },
                () =>
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(mGuiMessage, waiter.Exception);
                        return;
                    }

                    // Incoming changes and the explorer view are refreshed only on success,
                    // because the exception path returns earlier.
                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mViewHost.RefreshView(ViewType.WorkspaceExplorerView);

                    // Errors that could not be forced are appended so the report lists them
                    // together with new failures; if the combined list is empty, no dialog is
                    // shown.
                    updateForcedErrors.AddRange(unaffectedErrors);

                    if (updateForcedErrors.Count > 0)
                        DisplayErrorDialog(updateForcedErrors);
                });
        }

        /// <summary>
        /// Confirming a forced update in this report runs UpdateForced again on the chosen subset,
        /// so the cycle repeats until the user declines or nothing is left to force.
        /// </summary>
        void DisplayErrorDialog(List<ErrorMessage> errors)
        {
            UpdateReportResult updateReportResult =
                mUpdateReport.ShowUpdateReport(mWkInfo, errors);

            if (!updateReportResult.IsUpdateForcedRequested())
                return;

            UpdateForced(
                updateReportResult.UpdateForcedPaths,
                updateReportResult.UnaffectedErrors);
        }

        UpdateProgress mProgress;
        readonly WorkspaceInfo mWkInfo;
        readonly ViewHost mViewHost;
        readonly IProgressControls mProgressControls;
        readonly IGuiMessage mGuiMessage;
        readonly IUpdateProgress mUpdateProgress;
        readonly IUpdateReport mUpdateReport;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
    }
}
