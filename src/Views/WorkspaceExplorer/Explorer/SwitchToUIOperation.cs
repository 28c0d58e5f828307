/*
 * Switches a Gluon workspace to a branch or to a changeset, deals with pending changes first, and
 * reports the result of the update. Both public entry points go through the private UI Switch,
 * which shows non-cancelable progress and runs the worker Switch inside a waiter. The worker first
 * asks AllowPartialSwitch whether pending changes allow the switch, may shelve them, and then
 * calls SetSelectorAndUpdate. It turns the out-of-date items into a report string and, when an end
 * delegate exists, a list of updated items. After the waiter ends, the UI Switch shows an error or
 * the report, reapplies shelved changes when asked, and refreshes the affected views. The two
 * fields carry the worker's results to the completion delegate.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Update;
using PlasticGui;
using PlasticGui.Gluon;
using static PlasticGui.SwitchAndShelve;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class SwitchToUIOperation
    {
        /// <summary>
        /// Records the branch among the recent branches before switching. Passing changesetId -1
        /// marks a branch switch, which AllowPartialSwitch uses to choose the target text.
        /// </summary>
        public void SwitchToBranch(
            WorkspaceInfo wkInfo,
            BranchInfo branchInfo,
            ViewHost viewHost,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateProgress updateProgressNotifier,
            IUpdateReport updateReport,
            IWorkspaceStatusChangeListener workspaceStatusChangeListener,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            SaveRecentBranch(wkInfo, branchInfo);

            Switch(
                wkInfo,
                branchInfo.BranchName,
                changesetId: -1,
                viewHost,
                pendingChangesUpdater,
                incomingChangesUpdater,
                guiMessage, progressControls, updateProgressNotifier, updateReport,
                workspaceStatusChangeListener,
                shelvePendingChangesQuestionerBuilder,
                shelvedChangesUpdater,
                enableSwitchAndShelveFeatureDialog,
                beforeStartingOperationDelegate,
                endOperationDelegate);
        }

        /// <summary>
        /// Unlike SwitchToBranch, this saves no recent branch. branchName and changesetId are
        /// passed through unchanged.
        /// </summary>
        public void SwitchToChangeset(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            string branchName,
            long changesetId,
            ViewHost viewHost,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateProgress updateProgressNotifier,
            IUpdateReport updateReport,
            IWorkspaceStatusChangeListener workspaceStatusChangeListener,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            Switch(
                wkInfo,
                branchName,
                changesetId,
                viewHost,
                pendingChangesUpdater,
                incomingChangesUpdater,
                guiMessage, progressControls, updateProgressNotifier, updateReport,
                workspaceStatusChangeListener,
                shelvePendingChangesQuestionerBuilder,
                shelvedChangesUpdater,
                enableSwitchAndShelveFeatureDialog,
                beforeStartingOperationDelegate,
                endOperationDelegate);
        }

        /// <summary>
        /// Drives the switch from the UI side. The waiter's first delegate does the work, the
        /// second handles completion, and the third refreshes progress. The worker Switch is called
        /// with the shared notifier and updateProgress objects; it fills them while the third
        /// delegate reads them.
        /// </summary>
        void Switch(
            WorkspaceInfo wkInfo,
            string branchName,
            long changesetId,
            ViewHost viewHost,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateProgress updateProgressNotifier,
            IUpdateReport updateReport,
            IWorkspaceStatusChangeListener workspaceStatusChangeListener,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            // Runs before any progress is shown or any work starts.
            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            // Progress cannot be cancelled here, unlike the explorer update operation.
            updateProgressNotifier.ShowNoCancelableProgress();

            UpdateNotifier notifier = new UpdateNotifier();

            UpdateProgress updateProgress = new UpdateProgress();
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            // Stays null when AllowPartialSwitch refuses the switch. The completion delegate then
            // skips the report, the shelve and most refreshes.
            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // The last argument asks for the updated-items list only when an end delegate
                    // will receive it.
                    pendingChangesBeforeSwitchResult = Switch(
                        wkInfo,
                        branchName,
                        changesetId,
                        notifier,
                        updateProgress,
                        shelvePendingChangesQuestionerBuilder,
                        enableSwitchAndShelveFeatureDialog,
                        endOperationDelegate != null);
                },
                delegate
                {
                    updateProgressNotifier.EndProgress();

                    // Incoming changes are refreshed before the exception check, so this happens
                    // even when the switch failed.
                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                        return;
                    }

                    // A refused switch refreshes only the shelves updater and returns without the
                    // report or the end delegate.
                    if (pendingChangesBeforeSwitchResult == null)
                    {
                        if (shelvedChangesUpdater != null)
                            shelvedChangesUpdater.Update(DateTime.Now);
                        return;
                    }

                    // The report is shown before the workspace status listener is notified and
                    // before any shelve is reapplied.
                    ShowUpdateReport(
                        wkInfo,
                        viewHost,
                        guiMessage,
                        progressControls,
                        updateReport,
                        mUpdateReportString,
                        updateProgress,
                        updateProgressNotifier,
                        incomingChangesUpdater);

                    workspaceStatusChangeListener.OnWorkspaceStatusChanged();

                    // These operations reapply the shelved pending changes after the switch, using
                    // the same notifier the worker used.
                    IApplyShelveAfterPartialSwitchOperations operationsToRedoShelve =
                        new CliApplyShelveAfterPartialSwitchOperations(notifier);

                    PendingChangesAfterPartialSwitch redoShelveOperation =
                        new PendingChangesAfterPartialSwitch(operationsToRedoShelve);

                    ApplyShelve(
                        wkInfo,
                        pendingChangesBeforeSwitchResult,
                        redoShelveOperation);

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(DateTime.Now);

                    // Refreshes the explorer, the branch popup and the shelves view, since a
                    // switch can change all three.
                    viewHost.RefreshView(ViewType.WorkspaceExplorerView);
                    viewHost.RefreshView(ViewType.BranchesListPopup);
                    viewHost.RefreshView(ViewType.ShelvesView);

                    // mUpdatedItems was filled by the worker only because this delegate is
                    // non-null.
                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdatedItems);
                },
                delegate
                {
                    UpdateProgress(wkInfo.ClientPath, progressState, updateProgress, updateProgressNotifier, notifier);
                });
        }

        /// <summary>
        /// Does nothing unless the switch result has BringPendingChanges set.
        /// </summary>
        static void ApplyShelve(
            WorkspaceInfo wkInfo,
            PendingChangesBeforeSwitchResult switchResult,
            PendingChangesAfterPartialSwitch applyShelveOperations)
        {
            if (!switchResult.BringPendingChanges)
                return;

            applyShelveOperations.Apply(wkInfo, switchResult);
        }

        /// <summary>
        /// Runs inside the waiter's work delegate. It returns null when the switch is not allowed.
        /// Otherwise it sets the selector, updates the workspace and returns the result from
        /// AllowPartialSwitch, so the caller can reapply any shelve.
        /// </summary>
        PendingChangesBeforeSwitchResult Switch(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            string branchName,
            long changesetId,
            ICmdNotifier notifier,
            UpdateProgress progress,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog,
            bool updatedItemsRequired)
        {
            // Cleared first so that a refused or failed switch leaves no report text behind.
            mUpdateReportString = string.Empty;

            PendingChangesBeforeSwitchResult switchResult = AllowPartialSwitch(
                wkInfo,
                branchName,
                changesetId,
                notifier,
                shelvePendingChangesQuestionerBuilder,
                enableSwitchAndShelveFeatureDialog);

            if (!switchResult.IsOperationAllowed)
                return null;

            // The update result is grouped by mount and feeds both the report text and the
            // updated-items list.
            List<Codice.CM.Common.Update.Partial.OutOfDateItemsByMount> outOfDateItemsByMount =
                PlasticGui.Plastic.API.SetSelectorAndUpdate(wkInfo, branchName, changesetId, progress);

            mUpdateReportString = UpdateReportBuilder.BuildUpdateWorkspaceReport(
                outOfDateItemsByMount, wkInfo.ClientPath);

            if (updatedItemsRequired)
            {
                mUpdatedItems = UpdateReportBuilder.GetUpdatedItemsFromReport(
                    outOfDateItemsByMount, wkInfo.ClientPath);
            }

            return switchResult;
        }

        /// <summary>
        /// Maps the configured pending-changes action to a result or an exception. For Continue,
        /// Interrupt and AskToContinue, it first checks whether switch-and-shelve should be
        /// enabled. If so, the client config is saved with Shelve as the action and the method
        /// calls itself to read the action again. Otherwise Continue allows the switch, and
        /// Interrupt and AskToContinue both throw PendingChangesException.
        /// </summary>
        static PendingChangesBeforeSwitchResult AllowPartialSwitch(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            string branchName,
            long changesetId,
            ICmdNotifier notifier,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog)
        {
            PendingChangesBeforeSwitchAction.Action switchAction =
                PlasticGui.Plastic.API.GetPendingChangesActionBeforePartialSwitch(wkInfo, notifier);

            switch(switchAction)
            {
                case PendingChangesBeforeSwitchAction.Action.Continue:
                case PendingChangesBeforeSwitchAction.Action.Interrupt:
                case PendingChangesBeforeSwitchAction.Action.AskToContinue:
                    if (SwitchAndShelve.ShouldEnableSwitchAndShelve(enableSwitchAndShelveFeatureDialog))
                    {
                        ClientConfigData configData = ClientConfig.Get().GetClientConfigData();

                        configData.SetPendingChangesOnSwitchAction(
                            Codice.Client.Common.UserAction.Shelve);

                        ClientConfig.Get().Save(configData);

                        return AllowPartialSwitch(
                            wkInfo,
                            branchName,
                            changesetId,
                            notifier,
                            shelvePendingChangesQuestionerBuilder,
                            enableSwitchAndShelveFeatureDialog);
                    }

                    if (switchAction == PendingChangesBeforeSwitchAction.Action.Continue)
                        return PendingChangesBeforeSwitchResult.SwitchAllowed;

                    if (switchAction == PendingChangesBeforeSwitchAction.Action.Interrupt)
                        throw new PendingChangesException("CANNOT_SWITCH_WITH_PENDING_CHANGES");

                    throw new PendingChangesException("CANNOT_SWITCH_WITH_PENDING_CHANGES");
                // Both shelve cases need a questioner builder; without one the switch is refused
                // by exception.
                case PendingChangesBeforeSwitchAction.Action.ContinueShelve:
                case PendingChangesBeforeSwitchAction.Action.ContinueShelveAndBringChanges:
                    if (shelvePendingChangesQuestionerBuilder == null)
                        throw new PendingChangesException("CANNOT_SWITCH_WITH_PENDING_CHANGES");

                    // For a branch switch (changesetId -1) the target is the shortened branch
                    // name; otherwise it is "cs:" plus the id, e.g. 42 gives "cs:42".
                    string switchTarget = changesetId == -1 ?
                        GetShorten.BranchNameFromString(branchName) :
                        "cs:" + changesetId;

                    return SwitchAndShelve.AskToShelvePendingChanges(
                        wkInfo, switchTarget, notifier,
                        shelvePendingChangesQuestionerBuilder.Get(),
                        switchAction);
            }

            // Reached only for an action value not handled by the cases above.
            throw new Exception(
                "Unknown PendingChangesBeforeSwitchAction.Action");
        }

        /// <summary>
        /// The error dialog comes first, then the report text is appended; null or empty text adds
        /// nothing.
        /// </summary>
        static void ShowUpdateReport(
            Codice.CM.Common.WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            string updateReportString,
            UpdateProgress progress,
            IUpdateProgress updateProgressNotifier,
            PlasticGui.WorkspaceWindow.IIncomingChangesUpdater incomingChangesUpdater)
        {
            ShowUpdateReportDialog(
                wkInfo,
                viewHost,
                guiMessage,
                progressControls,
                updateReport,
                progress,
                updateProgressNotifier,
                incomingChangesUpdater);

            if (string.IsNullOrEmpty(updateReportString))
                return;

            updateReport.AppendReport(updateReportString);
        }

        /// <summary>
        /// Computes speed and remaining-time data from the start time in progressState. When
        /// FilesToDownload is 0, the status line shows the notifier's current message instead of
        /// the calculated status.
        /// </summary>
        static void UpdateProgress(
            string wkPath,
            BuildProgressSpeedAndRemainingTime.ProgressData progressState,
            UpdateProgress progress,
            IUpdateProgress updateProgressNotifier,
            UpdateNotifier notifier)
        {
            UpdateProgressData updateProgressData =
                UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                    wkPath, progress, progressState);

            if (progress.FilesToDownload == 0)
                updateProgressData.Status = notifier.GetNotificationMessage();

            updateProgressNotifier.RefreshProgress(progress, updateProgressData);
        }

        /// <summary>
        /// Returns at once when the update produced no error messages. If the report result
        /// requests a forced update, UpdateForcedOperation runs for the chosen paths and is also
        /// given the unaffected errors.
        /// </summary>
        static void ShowUpdateReportDialog(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            UpdateProgress progress,
            IUpdateProgress updateProgressNotifier,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            if (progress.ErrorMessages.Count == 0)
                return;

            UpdateReportResult result = updateReport.ShowUpdateReport(wkInfo, progress.ErrorMessages);

            if (!result.IsUpdateForcedRequested())
                return;

            UpdateForcedOperation operation = new UpdateForcedOperation(
                wkInfo, viewHost, progress, progressControls,
                guiMessage, updateProgressNotifier, updateReport,
                incomingChangesUpdater);

            operation.UpdateForced(
                result.UpdateForcedPaths,
                result.UnaffectedErrors);
        }

        /// <summary>
        /// The main branch is never stored as a recent branch; other branches are saved under the
        /// workspace id in the GUI config file.
        /// </summary>
        static void SaveRecentBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo)
        {
            if (branchInfo.GUID == WellKnownGuids.MainBranch)
                return;

            RecentBranchesSettings.SaveRecentBranch(
                PlasticGuiConfig.GetConfigFile(),
                wkInfo.Id,
                branchInfo.GUID);
        }

        /// <summary>
        /// Written by the worker Switch and read by the completion delegate of the UI Switch.
        /// </summary>
        string mUpdateReportString;
        /// <summary>
        /// Set only when an end delegate exists, and passed to that delegate after a successful
        /// switch.
        /// </summary>
        List<string> mUpdatedItems;
    }
}
