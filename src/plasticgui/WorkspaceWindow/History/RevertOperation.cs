/*
 * Reverts a file in the workspace to a chosen history revision once the user confirms. The path
 * and the revision's changeset form the spec shown in the confirmation, such as "src/a.cs#cs:42".
 * After a yes, the revert runs through a thread waiter. On success, each updater that was supplied
 * is refreshed, the end delegate is called, and the items and history views are reloaded.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;

namespace PlasticGui.WorkspaceWindow.History
{
    public static class RevertOperation
    {
        public static void RevertToThisRevision(
            WorkspaceInfo wkInfo,
            IProgressControls progressControls,
            IWorkspaceWindow window,
            RepositorySpec repSpec,
            HistoryRevision revision,
            string path,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            Action endOperationDelegate)
        {
            string spec = path + "#cs:" + revision.ChangeSet;

            // If the user declines, nothing is tracked, shown or changed.
            if (!UserConfirmsRevert(spec))
                return;

            TrackFeatureUseEvent.For(repSpec, "revert from file history");

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.RevertStart));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    PlasticGui.Plastic.API.RevertToThisRevision(wkInfo, repSpec, revision, path);
                },
                delegate
                {
                    // Progress is hidden before the error check, so it also goes away when the
                    // revert fails.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Each updater is optional; a null one is skipped. The ones present are all
                    // given the same current time.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(DateTime.Now);

                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    // The views are refreshed only on success, after the updaters and the end
                    // delegate have run.
                    window.RefreshView(ViewType.ItemsView);
                    window.RefreshView(ViewType.HistoryView);
                });
        }

        static bool UserConfirmsRevert(string spec)
        {
            return GuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertTitle),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ConfirmRevertMessage, spec));
        }
    }
}
