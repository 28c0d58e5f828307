/*
 * Applies the edited workspace configuration in the background while the UI shows cancelable
 * progress. ApplyConfiguration runs model.Update on a worker through a thread waiter and keeps its
 * report text. While the work runs, UpdateProgress polls the model's UpdateProgress object to
 * refresh the progress display. When the work ends both progress displays are hidden. On failure
 * the model is refreshed and the exception shown. On success AfterApplyConfiguration offers the
 * error report, with a possible forced update, then leaves configuration mode and appends the
 * report text.
 */
using System;

using Codice.Client.BaseCommands;
using ProgressData = Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime.ProgressData;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui;
using PlasticGui.Gluon;
using PlasticGui.WorkspaceWindow;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public static class ApplyConfigurationUIOperation
    {
        public static void ApplyConfiguration(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            ConfigurationTreeModel model,
            IWorkspaceExplorerView workspaceExplorerView,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            // Both progress displays are started before the worker runs, and the completion
            // callback closes both whatever the outcome.
            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ApplyingConfiguration));

            updateProgress.ShowCancelableProgress();

            string updateReportString = null;
            // Records the start time, which the progress calculator receives on every refresh.
            ProgressData progressState = new ProgressData(DateTime.Now);

            IThreadWaiter waiter = Codice.Client.Common.Threading.ThreadWaiter.GetWaiter();
            // The three delegates are the background work, the completion callback and the
            // periodic progress callback. updateReportString is written only by the first and read
            // only by the second.
            waiter.Execute(
                () =>
                {
                    updateReportString = model.Update();
                },
                () =>
                {
                    progressControls.HideProgress();
                    updateProgress.EndProgress();

                    if (waiter.Exception != null)
                    {
                        // Refreshing after a failure reloads the tree so the view does not keep
                        // showing the checks that could not be applied.
                        model.Refresh(guiHelp, helpPanel);
                        ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                        return;
                    }

                    // Reached only when model.Update finished without throwing. The view stays in
                    // configuration mode until then.
                    AfterApplyConfiguration(
                        wkInfo,
                        viewHost,
                        model,
                        workspaceExplorerView,
                        progressControls,
                        guiMessage,
                        updateProgress,
                        updateReport,
                        incomingChangesUpdater,
                        updateReportString);
                },
                () =>
                {
                    UpdateProgress(
                        wkInfo.ClientPath,
                        progressState,
                        model,
                        updateProgress,
                        progressControls);
                });
        }

        static void AfterApplyConfiguration(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            ConfigurationTreeModel model,
            IWorkspaceExplorerView workspaceExplorerView,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            IIncomingChangesUpdater incomingChangesUpdater,
            string updateReportString)
        {
            // The error dialog, and any forced update it starts, comes before leaving
            // configuration mode.
            ShowUpdateReportDialog(
                wkInfo,
                viewHost,
                model,
                progressControls,
                guiMessage,
                updateProgress,
                updateReport,
                incomingChangesUpdater);

            workspaceExplorerView.ExitConfigurationMode();

            // A null or empty report adds nothing to the update report.
            if (string.IsNullOrEmpty(updateReportString))
                return;

            updateReport.AppendReport(updateReportString);
        }

        static void ShowUpdateReportDialog(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            ConfigurationTreeModel model,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            IUpdateReport updateReport,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            // Reads the same progress object that the progress callback polls, now holding the
            // errors collected during the update.
            UpdateProgress updateProgressData = model.GetUpdateProgress();
            // With no errors, no dialog is shown.
            if (updateProgressData.ErrorMessages.Count == 0)
                return;

            UpdateReportResult ret = updateReport.ShowUpdateReport(
                wkInfo,
                updateProgressData.ErrorMessages);

            // The forced update runs only when the user asks for it in the report dialog. It
            // covers just the paths chosen there and carries the errors that were not chosen.
            if (!ret.IsUpdateForcedRequested())
                return;

            UpdateForcedOperation updateForcedOperation = new UpdateForcedOperation(
                wkInfo, viewHost,
                updateProgressData,
                progressControls,
                guiMessage,
                updateProgress,
                updateReport,
                incomingChangesUpdater);

            updateForcedOperation.UpdateForced(
                ret.UpdateForcedPaths, ret.UnaffectedErrors);
        }

        static void UpdateProgress(
            string wkPath,
            ProgressData progressState,
            ConfigurationTreeModel model,
            IUpdateProgress updateProgress,
            IProgressControls progressControls)
        {
            // Returns early while the model has no progress object yet, which can happen if the
            // callback fires before the update has started.
            UpdateProgress updateProgressData = model.GetUpdateProgress();

            if (updateProgressData == null)
                return;

            // After a cancel the progress bar keeps refreshing, and a notification tells the user
            // that cancelling is under way.
            if (updateProgressData.IsCanceled)
            {
                progressControls.ShowNotification(
                    PlasticLocalization.GetString(PlasticLocalization.Name.Canceling));
            }

            updateProgress.RefreshProgress(
                updateProgressData,
                UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                    wkPath, updateProgressData, progressState));
        }
    }
}
