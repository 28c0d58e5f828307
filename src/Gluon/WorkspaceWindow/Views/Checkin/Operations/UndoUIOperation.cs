/*
 * Undoes selected pending changes together with the changes they depend on, through a chain of
 * background steps. Undo tracks the feature use and searches for dependencies.
 * UndoWithDependencies asks the user through the dialog whether to include any dependencies found,
 * then adds them to the selection. The private Undo asks for confirmation and runs PerformUndo on
 * a worker thread; after success it refreshes the pending and incoming changes updaters and the
 * explorer and locks views, then calls both callbacks. Each step hides its own progress, and an
 * exception in any step is displayed and ends the chain.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.PendingChanges;
using System.Collections.Generic;
using System;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    public class UndoUIOperation
    {
        public UndoUIOperation(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            DependenciesHandler.IDependenciesDialog dependenciesDialog,
            PlasticGui.IProgressControls progressControls,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgressControls = progressControls;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;

            // The undo checker decides which changes count as dependencies for an undo. The
            // handler keeps its result between the search step and the add step.
            mDependenciesHandler = new DependenciesHandler(
                mWkInfo, dependenciesDialog, new UndoChangesDependenciesChecker());
        }
            
        public void Undo(
            List<ChangeInfo> changesToUndo,
            List<ChangeInfo> dependenciesCandidates,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            TrackFeatureUseEvent.For(PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                "partial undo");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SearchingDependencies));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    mDependenciesHandler.SearchDependencies(
                        changesToUndo, dependenciesCandidates);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Reached only when the search succeeded; the dependencies found stay in the
                    // handler for the next step.
                    UndoWithDependencies(
                        changesToUndo, endOperationDelegate,
                        successOperationDelegate);
                });
        }

        void UndoWithDependencies(
            List<ChangeInfo> selectedItems,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            // If the user declines the dependencies, the whole undo is cancelled; the selection
            // alone is not undone either.
            if (!mDependenciesHandler.IncludeDependencies())
                return;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.ApplyingDependencies));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Appends the dependencies to the caller's list selectedItems, so the
                    // confirmation count below includes them.
                    mDependenciesHandler.AddDependenciesToSelectedItems(
                        selectedItems);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    Undo(
                        selectedItems,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        void Undo(
            List<ChangeInfo> selectedItems,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            // Neither callback runs on this early return or on any other: an empty selection, a
            // declined prompt or an error all end the chain silently for the caller.
            if (selectedItems == null || selectedItems.Count == 0)
                return;

            // Asks for confirmation with a singular or a plural message; the plural one shows the
            // item count, for example 3.
            if (!Codice.Client.Common.GuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                selectedItems.Count == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessageSingular) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessagePlural, selectedItems.Count)))
            {
                return;
            }

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/
                delegate { PerformUndo(mWkInfo, selectedItems); },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (mPendingChangesUpdater != null)
                    {
                        mPendingChangesUpdater.Update(System.DateTime.Now);
                    }
                    if (mIncomingChangesUpdater != null)
                    {
                        mIncomingChangesUpdater.Update(System.DateTime.Now);
                    }

                    mViewHost.RefreshView(ViewType.WorkspaceExplorerView);
                    mViewHost.RefreshView(ViewType.LocksView);

                    // endOperationDelegate runs before successOperationDelegate, and both run only
                    // after a successful undo.
                    if (endOperationDelegate != null)
                    {
                        endOperationDelegate();
                    }
                    if (successOperationDelegate != null)
                    {
                        successOperationDelegate();
                    }
                });
        }

        void PerformUndo(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> selectedItems)
        {
            // Resources are taken in this order: the workspace lock, then the working branch
            // resolver swap, then the transaction. The finally blocks release them in reverse
            // order.
            ITransactionManager trManager = TransactionManager.Get();

            trManager.LockWorkspace(mWkInfo, LockingOperationType.Command);
            try
            {
                // Swaps in a resolver that works without a branch for the duration of the undo,
                // and keeps the previous resolver so the finally block can restore it.
                IWorkingBranchIdResolver previous =                     
                    WorkingBranchResolverProvider.SetCustomWorkingBranchResolver(
                        wkInfo, new WorkingWithoutBranchResolver());

                try
                {
                    trManager.CreateMainWorkspaceTransaction(
                        wkInfo, LockingOperationType.Command);
                    try
                    {
                        // Runs inside the transaction. A null result ends the method here, and the
                        // finally blocks still restore the resolver and unlock the workspace.
                        LocalChangesApplierResult applyResult = PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Apply(
                            wkInfo, selectedItems, PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Operation.UndoCheckout);

                        if (applyResult == null)
                            return;

                        // Undoes the checkouts for the paths the apply step reported, passing its
                        // skipped locks, with the UndoChangesKeepLocalChanges modifier.
                        PlasticGui.Plastic.API.UndoCheckout(wkInfo, applyResult.PendingChangesPaths,
                            applyResult.SkippedLocks,
                            UndoCheckoutModifiers.UndoChangesKeepLocalChanges);

                        trManager.CommitMainWorkspaceTransaction(wkInfo);
                    }
                    catch
                    {
                        // Any failure in the apply, undo or commit step rolls the transaction back
                        // and rethrows, so the waiter reports the exception.
                        trManager.RollbackMainWorkspaceTransaction(wkInfo);
                        throw;
                    }
                }
                finally
                {
                    WorkingBranchResolverProvider.RestoreCustomWorkingBranchResolver(
                        wkInfo, previous);
                }
            }
            finally
            {
                trManager.UnlockWorkspace(wkInfo);
            }
        }

        readonly DependenciesHandler mDependenciesHandler;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        WorkspaceInfo mWkInfo;
        ViewHost mViewHost;
        PlasticGui.IProgressControls mProgressControls;
    }
}
