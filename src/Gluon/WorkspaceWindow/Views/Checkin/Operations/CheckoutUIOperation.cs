/*
 * Checks out a selection of pending changes together with the changes they depend on, in two
 * background passes. Checkout finds dependencies among the candidates with an apply-local-changes
 * checker and appends them to the selection. PerformCheckoutOperation then applies local changes
 * for the enlarged list and refreshes pending changes and the workspace explorer and locks views.
 * Finally it passes the list to the caller's callback. Both passes share the progress controls,
 * and an error in either is shown through the IGuiMessage and ends the operation.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow;
using Codice.Client.Commands;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public class CheckoutUIOperation
    {
        public CheckoutUIOperation(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            DependenciesHandler.IDependenciesDialog dependenciesDialog,
            PlasticGui.IProgressControls progressControls,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgressControls = progressControls;
            mGuiMessage = guiMessage;
            mPendingChangesUpdater = pendingChangesUpdater;

            // The handler keeps the dependencies found by a search until the following add step
            // reads them. It is built once per instance, with the checker for the
            // apply-local-changes case.
            mDependenciesHandler = new DependenciesHandler(
                wkInfo, dependenciesDialog, new ApplyLocalChangesDependenciesChecker());
        }

        public void Checkout(
            List<ChangeInfo> changesToCheckout,
            List<ChangeInfo> dependenciesCandidates,
            System.Action<List<ChangeInfo>> endOperationDelegate)
        {
            string progressText = PlasticLocalization.GetString(
                PlasticLocalization.Name.SearchingDependencies);

            mProgressControls.ShowProgress(progressText);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    mDependenciesHandler.SearchDependencies(
                        changesToCheckout, dependenciesCandidates);

                    // Reassigned on the worker thread. The captured variable is shared with the
                    // third delegate, which shows whatever text the variable holds when that
                    // delegate runs.
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.ApplyingDependencies);

                    // Every dependency found is appended to changesToCheckout, which the caller
                    // owns, without asking the user.
                    mDependenciesHandler.AddDependenciesToSelectedItems(
                        changesToCheckout);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Progress is hidden here only on failure; on success it stays visible and
                    // PerformCheckoutOperation replaces its text.
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        ExceptionsHandler.DisplayException(
                            mGuiMessage, waiter.Exception);
                        return;
                    }

                    PerformCheckoutOperation(
                        changesToCheckout,
                        endOperationDelegate);
                },
                /*afterOperationInUIThreadDelegate*/ delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        void PerformCheckoutOperation(
            List<ChangeInfo> selectedChanges,
            System.Action<List<ChangeInfo>> endOperationDelegate)
        {
            // Nothing to apply: close the progress that Checkout left open and skip the callback.
            if (selectedChanges == null || selectedChanges.Count == 0)
            {
                mProgressControls.HideProgress();
                return;
            }

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ApplyingChanges));

            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                "checkout");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
            {
                // Runs on the worker thread. The operation kind selects apply-local-changes
                // behaviour; UndoUIOperation makes the same call with UndoCheckout.
                PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Apply(
                    mWkInfo, selectedChanges, PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Operation.ApplyLocalChanges);
            },
                /*afterOperationDelegate*/ delegate
            {
                mProgressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(
                        mGuiMessage, waiter.Exception);
                    return;
                }

                  // The updater is optional; without it, only the two views below are refreshed.
                  if (mPendingChangesUpdater != null)
                {
                    mPendingChangesUpdater.Update(System.DateTime.Now);
                }

                mViewHost.RefreshView(ViewType.WorkspaceExplorerView);
                mViewHost.RefreshView(ViewType.LocksView);

                if (endOperationDelegate == null)
                {
                    return;
                }
                // The callback receives the list with the added dependencies included, and it runs
                // only when the apply step succeeded.
                endOperationDelegate(selectedChanges);
            });
        }

        readonly WorkspaceInfo mWkInfo;
        readonly ViewHost mViewHost;
        readonly PlasticGui.IProgressControls mProgressControls;
        readonly IGuiMessage mGuiMessage;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly DependenciesHandler mDependenciesHandler;
    }
}
