/*
 * Applies a selection of pending local changes in three chained stages, each with its own thread
 * waiter and progress message: search for dependencies, add those the user accepts, then apply. A
 * stage starts the next only from its completion delegate, and only when no exception was raised,
 * so a failure at any stage shows the error and ends the chain. The same selectedChanges list is
 * passed through every stage, and that list is the one handed to the apply. After a successful
 * apply, the optional updaters and two views are refreshed.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class ApplyLocalChangesOperation
    {
        public ApplyLocalChangesOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IPendingChangesView pendingChanges,
            IProgressControls progressControls,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mProgressControls = progressControls;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            // IncludeDependencies and AddDependenciesToSelectedItems take no search results as
            // arguments. The one handler instance therefore has to carry what SearchDependencies
            // found between stages.
            mDependenciesHandler = new DependenciesHandler(
                wkInfo, pendingChanges, new ApplyLocalChangesDependenciesChecker());
        }

        public void ApplyLocalChanges(
            List<ChangeInfo> selectedChanges,
            List<ChangeInfo> allChanges,
            Action<List<ChangeInfo>> endOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.SearchingDependencies));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            // Candidates are computed on the calling side before the waiter starts, from the lists
            // as they are at call time.
            List<ChangeInfo> candidates = ApplyChangesCandidateCalculator.
                GetDependenciesCandidates(selectedChanges, allChanges);

            waiter.Execute(
                delegate
                {
                    mDependenciesHandler.
                        SearchDependencies(selectedChanges, candidates);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // endOperationDelegate runs right after this call returns. That includes the
                    // case where the user declines the dependencies, but not the case where the
                    // search failed.
                    ApplyLocalChangesWithDependencies(selectedChanges);

                    if (endOperationDelegate != null)
                        endOperationDelegate(selectedChanges);
                });
        }

        void ApplyLocalChangesWithDependencies(List<ChangeInfo> selectedChanges)
        {
            // Asks whether to include the dependencies found, labelling the action Apply.
            // Declining returns here, so PerformApplyLocalChangesOperation is never reached.
            if (!mDependenciesHandler.IncludeDependencies(
                    PlasticLocalization.GetString(PlasticLocalization.Name.Apply)))
                return;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ApplyingDependencies));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    mDependenciesHandler.
                        AddDependenciesToSelectedItems(selectedChanges);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    PerformApplyLocalChangesOperation(selectedChanges);
                });
        }

        void PerformApplyLocalChangesOperation(List<ChangeInfo> selectedChanges)
        {
            mProgressControls.ShowProgress(
                 PlasticLocalization.GetString(
                     PlasticLocalization.Name.ApplyingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Passes the ApplyLocalChanges operation, which means the Default applier mode
                    // and a mask that includes local items.
                    PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Apply(
                        mWkInfo, selectedChanges,
                        PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges.Operation.ApplyLocalChanges);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The updaters passed to the constructor may be null and are then skipped.
                    if (mPendingChangesUpdater != null)
                        mPendingChangesUpdater.Update(DateTime.Now);

                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    if (mShelvedChangesUpdater != null)
                        mShelvedChangesUpdater.Update(DateTime.Now);

                    // The branch explorer and items views are refreshed only after the apply has
                    // succeeded.
                    mWindow.RefreshView(ViewType.BranchExplorerView);
                    mWindow.RefreshView(ViewType.ItemsView);
                });
        }

        WorkspaceInfo mWkInfo;
        IWorkspaceWindow mWindow;
        IProgressControls mProgressControls;
        IPendingChangesUpdater mPendingChangesUpdater;
        IIncomingChangesUpdater mIncomingChangesUpdater;
        IShelvedChangesUpdater mShelvedChangesUpdater;
        DependenciesHandler mDependenciesHandler;
    }
}
