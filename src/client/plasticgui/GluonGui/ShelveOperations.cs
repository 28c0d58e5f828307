/*
 * Applies a shelveset partially to the workspace on a worker thread. It reports through two
 * progress surfaces and a progress delegate that computes speed and remaining time. If the apply
 * returns no errors and the shelve is automatic, the shelve is then deleted. Completion ends
 * progress and runs the after delegate. It then either shows an exception, or reports errors to
 * the checkin view and refreshes views and shelved changes.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

using PlasticGui;
using static PlasticGui.Plastic;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;

namespace GluonGui.WorkspaceWindow.Views.Shelves
{
    public static class ShelveOperations
    {
        public interface ICheckinView
        {
            void OnShelvesetApplied(List<ErrorMessage> errorMessages);
        }

        public static void ApplyPartialShelveset(
            WorkspaceInfo wkInfo,
            ChangesetInfo shelveToApply,
            IRefreshView refreshView,
            IToolLauncher xMergeLauncher,
            IRefreshableView refreshableView,
            IProgressControls progressControls,
            ICheckinView checkinView,
            IUpdateProgress updateProgressNotifier,
            IProgressOperationHandler progressOperationHandler,
            IShelvedChangesUpdater shelvedChangesUpdater,
            Action beforeOperationDelegate = null,
            Action afterOperationDelegate = null)
        {
            // Returns with no progress shown and neither delegate run when another operation is
            // already in progress.
            if (progressOperationHandler.CheckOperationInProgress())
                return;

            RepositorySpec repSpec = PlasticGui.Plastic.API.GetRepositorySpec(wkInfo);

            TrackFeatureUseEvent.For(repSpec, "apply partial shelveset");

            updateProgressNotifier.ShowNoCancelableProgress();

            UpdateProgress updateProgress = new UpdateProgress();
            // Assigned on the worker and read in completion. If the apply throws, it stays null,
            // and completion returns on the exception before reading it.
            List<ErrorMessage> errors = null;
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ApplyingShelve));

            if (beforeOperationDelegate != null)
                beforeOperationDelegate();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    errors = PlasticGui.Plastic.API.ApplyPartialShelveset(
                        wkInfo, shelveToApply, xMergeLauncher, updateProgress);

                    // Any error keeps the shelveset. Deletion happens only after a clean apply of
                    // an automatic shelve.
                    if (errors.Count != 0)
                        return;

                    if (!AutomaticShelveComment.IsAutomaticShelve(shelveToApply))
                        return;

                    PlasticGui.Plastic.API.DeleteChangeset(repSpec, shelveToApply);
                },
                delegate
                {
                    updateProgressNotifier.EndProgress();

                    progressControls.HideProgress();

                    // Runs even when the work failed, unlike the refreshes below.
                    if (afterOperationDelegate != null)
                        afterOperationDelegate();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The error list may be non-empty here; the views are refreshed either way.
                    checkinView.OnShelvesetApplied(errors);

                    refreshableView.Refresh();
                    refreshView.ForType(ViewType.PendingChangesView);
                    refreshView.ForType(ViewType.WorkspaceExplorerView);
                    refreshView.ForType(ViewType.LocksView);

                    shelvedChangesUpdater.Update(DateTime.Now);
                },
                delegate
                {
                    // Each call recomputes speed and remaining time from updateProgress, which the
                    // apply call fills, and from progressState, which began when the operation
                    // started.
                    updateProgressNotifier.RefreshProgress(
                        updateProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            wkInfo.ClientPath,
                            updateProgress,
                            progressState));
                });
        }
    }
}
