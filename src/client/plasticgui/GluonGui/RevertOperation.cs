/*
 * Reverts an item to a chosen history revision after a yes/no confirmation. It records feature
 * use, shows progress and runs the revert on a worker thread. On success it refreshes pending and
 * incoming changes, runs the end callback and refreshes the workspace explorer. On failure it
 * shows the exception and skips all the follow-ups.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;

using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.Details.History
{
    public static class RevertOperation
    {
        public static void RevertToThisRevision(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            HistoryDescriptor descriptor,
            HistoryRevision revision,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            System.Action endOperationDelegate)
        {
            // Used only in the confirmation text. Example: path /src/a.txt with changeset 42 gives
            // "/src/a.txt#cs:42".
            string spec = descriptor.Path + "#cs:" + revision.ChangeSet.ToString();

            // Declining returns before any tracking, progress or work.
            if (!UserConfirmsRevert(spec))
                return;

            TrackFeatureUseEvent.For(descriptor.RepSpec, "revert from file history");

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.RevertStart));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    PlasticGui.Plastic.API.RevertToThisRevision(
                        wkInfo, descriptor.RepSpec, revision, descriptor.Path);
                },
                delegate
                {
                    // Progress is hidden on both success and failure.
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The updaters and the callback are optional, and each one is skipped when
                    // null.
                    if(pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(System.DateTime.Now);

                    if(incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(System.DateTime.Now);

                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    viewHost.RefreshView(ViewType.WorkspaceExplorerView);
                });
        }

        /// <summary>
        /// True when the user answers yes.
        /// </summary>
        private static bool UserConfirmsRevert(string spec)
        {
            return GuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertMessage, spec));
        }
    }
}
