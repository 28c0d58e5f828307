/*
 * Creates a child branch from a changeset on a worker thread. Once the thread finishes, it hides
 * progress, refreshes the branch views, and optionally switches the workspace to the new branch.
 * Every updater, dialog and delegate passed in exists only to be handed to that switch, so a
 * caller must supply them even when no switch is requested.
 */
using PlasticGui;
using PlasticGui.Gluon;
using PlasticGui.Gluon.WorkspaceWindow;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using static PlasticGui.SwitchAndShelve;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using static Codice.Client.Common.GuiMessage;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public static class CreateBranchOperation
    {
        public static void CreateBranch(
            WorkspaceInfo wkInfo,
            BranchCreationData branchCreationData,
            ViewHost viewHost,
            IPendingChangesUpdater pendingChangesUpdater,
            PlasticGui.Gluon.WorkspaceWindow.IncomingChangesUpdater incomingChangesUpdater,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateProgress updateProgressNotifier,
            IUpdateReport updateReport,
            IWorkspaceStatusChangeListener workspaceStatusChangeListener,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog,
            System.Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            // When Result is false the method does nothing: no progress is shown and no thread
            // starts.
            if (!branchCreationData.Result)
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingBranch,
                branchCreationData.BranchName));

            // Captured by both delegates. The worker thread assigns it, and the after-operation
            // delegate reads it once the thread operation has completed.
            BranchInfo newBranchInfo = null;

            IThreadWaiter waiter = Codice.Client.Common.Threading.ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    newBranchInfo = PlasticGui.Plastic.API.CreateChildBranchFromChangeset(
                        branchCreationData.RepSpec,
                        branchCreationData.ParentBranchInfo,
                        branchCreationData.ChangesetId,
                        branchCreationData.BranchName,
                        branchCreationData.Comments);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // On failure the error is displayed and the method stops, so no view refresh
                    // and no switch happen.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            guiMessage, waiter.Exception);
                        return;
                    }

                    // Both the popup list and the branches view are refreshed so that the new
                    // branch appears in each.
                    viewHost.RefreshView(ViewType.BranchesListPopup);
                    viewHost.RefreshView(ViewType.BranchesView);

                    // Without a switch, the operation ends after the refresh, and
                    // beforeStartingOperationDelegate and endOperationDelegate are never called.
                    if (!branchCreationData.SwitchToBranch)
                        return;

                    // Switches to the branch that the API call just returned and hands on all the
                    // caller's collaborators unchanged.
                    new SwitchToUIOperation().SwitchToBranch(
                        wkInfo,
                        newBranchInfo,
                        viewHost,
                        pendingChangesUpdater,
                        incomingChangesUpdater,
                        guiMessage,
                        progressControls,
                        updateProgressNotifier,
                        updateReport,
                        workspaceStatusChangeListener,
                        shelvePendingChangesQuestionerBuilder,
                        shelvedChangesUpdater,
                        enableSwitchAndShelveFeatureDialog,
                        beforeStartingOperationDelegate,
                        endOperationDelegate);
                }
            );
        }
    }
}
