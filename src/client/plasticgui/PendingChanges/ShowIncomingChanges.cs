/*
 * Opens the merge view for incoming changes on the workspace's working branch. Each public entry
 * point resolves the repository spec, records a feature-use event labelled by where the request
 * came from, and delegates to ShowIncomingChangesView. That method finds the working branch on a
 * worker thread and then launches an IncomingMerge. Only FromCheckin passes progress controls, so
 * only that path shows progress; the others pass null and skip it.
 */
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;
using PlasticGui.WorkspaceWindow.Merge;


namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class ShowIncomingChanges
    {
        /// <summary>
        /// The origin passed is NotificationBar, the same value FromUpdate uses.
        /// </summary>
        public static void FromNotificationBar(WorkspaceInfo wkInfo, IMergeViewLauncher mergeViewLauncher)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            TrackFeatureUseEvent.For(repSpec, "incoming changes from notification");

            ShowIncomingChangesView(
                wkInfo,
                repSpec,
                ShowIncomingChangesFrom.NotificationBar,
                mergeViewLauncher,
                null);
        }

        public static void FromCheckin(
            WorkspaceInfo wkInfo,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            TrackFeatureUseEvent.For(repSpec, "incoming changes from checkin");

            ShowIncomingChangesView(
                wkInfo,
                repSpec,
                ShowIncomingChangesFrom.Checkin,
                mergeViewLauncher,
                progressControls);
        }

        internal static void FromUpdate(WorkspaceInfo wkInfo, IMergeViewLauncher mergeViewLauncher)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            TrackFeatureUseEvent.For(repSpec, "incoming changes from update");

            ShowIncomingChangesView(
                wkInfo,
                repSpec,
                ShowIncomingChangesFrom.NotificationBar, // Notification bar is the default if we don't want the button
                mergeViewLauncher,
                null);
        }

        static void ShowIncomingChangesView(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            ShowIncomingChangesFrom from,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls)
        {
            // progressControls is optional; every use is null-checked because two callers pass
            // null.
            if (progressControls != null)
                progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.RetrievingNewChanges));

            // Written by the worker delegate and read only in the after delegate, after the worker
            // has finished.
            BranchInfo brInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    brInfo = OverlappedCalculator.GetWorkingBranch(wkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (progressControls != null)
                        progressControls.HideProgress();

                    // On failure the error is shown and the merge view is not opened.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The repository spec was resolved on the calling thread before the worker
                    // started; only the branch lookup runs in the background.
                    mergeViewLauncher.MergeFrom(
                        repSpec,
                        brInfo,
                        EnumMergeType.IncomingMerge,
                        from,
                        false);
                });
        }
    }
}
