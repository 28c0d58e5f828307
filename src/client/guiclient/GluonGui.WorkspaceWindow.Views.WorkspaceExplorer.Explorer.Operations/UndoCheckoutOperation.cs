/*
 * Undoes checkouts of the given paths after the user confirms, using a modal or non-modal
 * background waiter. The API call runs on the worker. The completion callback hides the progress
 * display, and on failure only shows the exception. On success it notifies the pending and
 * incoming updaters, refreshes the workspace explorer, search and locks views, and last calls the
 * optional end-of-operation delegate.
 */
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class UndoCheckoutOperation
    {
        public static void UndoCheckout(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            string[] paths,
            bool isModalOperation,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            System.Action endOperationDelegate)
        {
            // Declining the confirmation returns before any progress is shown or work is started.
            if (!UserWantsToUndoCheckout())
                return;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.UncheckoutStart));

            IThreadWaiter waiter = isModalOperation ?
                ThreadWaiter.GetModalWaiter() :
                ThreadWaiter.GetWaiter();

            waiter.Execute(
                () =>
                {
                    // Both modifier flags are combined into one value for the API call.
                    UndoCheckoutModifiers undoCheckoutModifiers =
                        UndoCheckoutModifiers.UpdateWorkspaceOnlyChangedFilesOfUndo |
                        UndoCheckoutModifiers.UseDateTime;

                    PlasticGui.Plastic.API.UndoCheckout(wkInfo, paths, null, undoCheckoutModifiers);
                },
                () =>
                {
                    progressControls.HideProgress();

                    // On failure the updaters, view refreshes and endOperationDelegate are all
                    // skipped.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(System.DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(System.DateTime.Now);

                    viewHost.RefreshView(ViewType.WorkspaceExplorerView);
                    viewHost.RefreshView(ViewType.SearchView);
                    viewHost.RefreshView(ViewType.LocksView);

                    // The delegate runs only after a successful undo and after every view refresh
                    // has been requested, and a null delegate is allowed.
                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }

        static bool UserWantsToUndoCheckout()
        {
            return GuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoCheckoutTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoCheckoutQuestion));
        }
    }
}
