/*
 * Runs user actions on shelves: applying one to the workspace through the merge view, or deleting
 * a selection on a background thread and then refreshing. Apply is handed to the merge launcher as
 * a changeset cherry pick. Delete asks for confirmation, deletes each shelve in order, and on
 * success updates the shelved changes indicator and refreshes the view.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.EventTracking;
using Codice.Client.GameUI.Update;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.PendingChanges;

namespace PlasticGui.WorkspaceWindow.QueryViews.Shelves
{
    public static class ShelveOperations
    {
        public static void ApplyShelveInWorkspace(
            RepositorySpec repSpec,
            ChangesetInfo shelveToApply,
            IMergeViewLauncher mergeViewLauncher,
            IProgressOperationHandler progressOperationHandler)
        {
            // A null handler skips this check; if another operation is running, the apply is
            // skipped without tracking or a message.
            if (progressOperationHandler != null &&
                progressOperationHandler.CheckOperationInProgress())
            {
                return;
            }

            TrackFeatureUseEvent.For(
                repSpec,
                "apply shelveset");

            mergeViewLauncher.MergeFrom(
                repSpec, shelveToApply, EnumMergeType.ChangesetCherryPick, false);
        }

        public static void DeleteShelve(
            IList<RepositorySpec> repositories,
            IList<ChangesetInfo> shelvesToDelete,
            IRefreshableView refreshableView,
            IProgressControls progressControls,
            IShelvedChangesUpdater shelvedChangesUpdater)
        {
            // If the user declines, nothing is deleted or tracked.
            if (!DeleteObjectsAlert.ShowAlert(shelvesToDelete.Count))
                return;

            // Tracking uses only the first repository. The two lists run in parallel, so index i
            // pairs each shelve with its repository in the loop below.
            TrackFeatureUseEvent.For(
                repositories[0],
                "delete shelveset");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(shelvesToDelete.Count == 1 ?
                    PlasticLocalization.Name.DeletingShelveProgress :
                    PlasticLocalization.Name.DeletingShelvesProgress));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // The first exception stops the loop, and earlier deletions stay done; the after
                // delegate then shows the error and skips the refresh.
                for (int i = 0; i < shelvesToDelete.Count; i++)
                {
                    Plastic.API.DeleteChangeset(
                        repositories[i], shelvesToDelete[i]);
                }
            },
            /*afterOperationDelegate*/ delegate
            {
                progressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                // Reached only when every deletion succeeded.
                shelvedChangesUpdater.Update(DateTime.Now);
                refreshableView.Refresh();
            });
        }
    }
}
