/*
 * Updates the workspace through an IModelOperations implementation, then refreshes the explorer
 * model and reports the outcome. UpdateExplorerTree shows both general and cancelable update
 * progress and runs operations.Update inside the waiter. The waiter's third delegate keeps
 * refreshing progress from operations.GetUpdateProgress. On failure the model is refreshed and the
 * exception is shown. On success AfterUpdate refreshes the model, calls the optional delegates and
 * offers the error report with a possible forced update. It then appends the report text returned
 * by Update.
 */
using Codice.Client.BaseCommands;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Update;
using Codice.CM.Common;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Update;
using Codice.Client.Common;
using PlasticGui.Gluon;
using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;

using IUpdateReport = PlasticGui.Gluon.IUpdateReport;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public static class UpdateExplorerOperation
    {
        public static void UpdateExplorerTree(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IModelOperations operations,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            GuiHelpEvents events,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IIncomingChangesUpdater incomingChangesUpdater,
            System.Action successOperationDelegate)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdatingWorkspace));

            // Cancelable, unlike the switch operation; cancellation is observed through
            // UpdateProgress.IsCanceled.
            updateProgress.ShowCancelableProgress();

            // Filled by the work delegate and read by the completion delegate.
            string updateReportString = null;
            // Holds the start time used to compute speed and remaining time.
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(System.DateTime.Now);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    updateReportString = operations.Update();
                },
                delegate
                {
                    progressControls.HideProgress();

                    updateProgress.EndProgress();

                    if (waiter.Exception != null)
                    {
                        // The model is refreshed before the error dialog on failure too, so the
                        // tree is reloaded whatever the outcome.
                        operations.RefreshModel(events, guiHelp, helpPanel);

                        ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                        return;
                    }

                    AfterUpdate(
                        wkInfo,
                        viewHost,
                        operations,
                        progressControls,
                        guiMessage,
                        updateProgress,
                        updateReport,
                        updateReportString,
                        events,
                        workspaceModeNotificationUpdater,
                        guiHelp,
                        helpPanel,
                        incomingChangesUpdater,
                        successOperationDelegate);
                },
                delegate
                {
                    UpdateProgress(wkInfo.ClientPath, progressState, operations, updateProgress, progressControls);
                });
        }

        /// <summary>
        /// Update returns the report text, where null or empty means nothing is appended. A null
        /// result from GetUpdateProgress is skipped by UpdateProgress.
        /// </summary>
        public interface IModelOperations
        {
            void RefreshModel(
                GuiHelpEvents events,
                GuiHelp guiHelp,
                IHelpPanel helpPanel);

            string Update();

            UpdateProgress GetUpdateProgress();
        }

        /// <summary>
        /// Runs in this order: model refresh, mode notification, success delegate, error report
        /// dialog, then report text. The success delegate therefore runs before any update errors
        /// are shown.
        /// </summary>
        static void AfterUpdate(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IModelOperations operations,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            string updateReportString,
            GuiHelpEvents events,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IIncomingChangesUpdater incomingChangesUpdater,
            System.Action successOperationDelegate)
        {
            operations.RefreshModel(events, guiHelp, helpPanel);

            if (workspaceModeNotificationUpdater != null)
                workspaceModeNotificationUpdater.Update();

            if (successOperationDelegate != null)
                successOperationDelegate();

            ShowUpdateReportDialog(
                wkInfo,
                viewHost,
                operations,
                progressControls,
                guiMessage,
                updateProgress,
                updateReport,
                incomingChangesUpdater);

            if (string.IsNullOrEmpty(updateReportString))
                return;

            updateReport.AppendReport(updateReportString);
        }

        /// <summary>
        /// Returns at once when the update left no error messages. Otherwise it shows them, and if
        /// a forced update is requested, UpdateForcedOperation runs for the chosen paths and the
        /// unaffected errors.
        /// </summary>
        static void ShowUpdateReportDialog(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IModelOperations operations,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            UpdateProgress progress = operations.GetUpdateProgress();

            if (progress.ErrorMessages.Count == 0)
                return;

            UpdateReportResult result = updateReport.ShowUpdateReport(wkInfo, progress.ErrorMessages);

            if (!result.IsUpdateForcedRequested())
                return;

            UpdateForcedOperation operation = new UpdateForcedOperation(
                wkInfo, viewHost, progress, progressControls,
                guiMessage, updateProgress, updateReport,
                incomingChangesUpdater);

            operation.UpdateForced(
                result.UpdateForcedPaths,
                result.UnaffectedErrors);
        }

        /// <summary>
        /// Called from the waiter's third delegate. A cancelled update shows a Canceling
        /// notification, and the progress bar keeps refreshing until the work ends.
        /// </summary>
        static void UpdateProgress(
            string wkPath,
            BuildProgressSpeedAndRemainingTime.ProgressData progressState,
            IModelOperations operations,
            IUpdateProgress updateProgress,
            IProgressControls progressControls)
        {
            UpdateProgress progress = operations.GetUpdateProgress();

            if (progress == null)
                return;

            if (progress.IsCanceled)
            {
                progressControls.ShowNotification(
                    PlasticLocalization.GetString(PlasticLocalization.Name.Canceling));
            }

            updateProgress.RefreshProgress(
                progress, UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                    wkPath, progress, progressState));
        }
    }
}
