/*
 * Runs the undo of pending changes from the GUI. Each step shows progress, does its work through a
 * ThreadWaiter, then hides progress and shows any exception in the after-operation delegate. The
 * public Undo first checks whether the working changeset was deleted. If it was not, dependencies
 * are searched and confirmed, and then the user confirms the undo. If it was, the user is offered
 * an undo of everything, followed by a normal workspace update. PerformUndo does the undo checkout
 * under a workspace lock and a main transaction. AfterUndoOperation then clears view state,
 * refreshes the updaters and views, and calls the end and success delegates.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using PlasticGui.WorkspaceWindow.Update;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    internal class UndoOperation
    {
        /// <summary>
        /// True after the last PerformUndo failed with CannotPerformPartialUndoException. It stays
        /// set until the next PerformUndo or a call to ClearHasAllMergeChangesRequiredError.
        /// </summary>
        internal bool HasAllMergeChangesRequiredError
        {
            get { return mbHasAllMergeChangesRequiredError; }
        }

        internal UndoOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IViewSwitcher switcher,
            IPendingChangesView view,
            IProgressControls progressControls,
            IMergeViewLauncher mergeViewLauncher,
            IUpdateReport updateReport,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mSwitcher = switcher;
            mView = view;
            mProgressControls = progressControls;
            mMergeViewLauncher = mergeViewLauncher;
            mUpdateReport = updateReport;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mWorkspaceModeNotificationUpdater = workspaceModeNotificationUpdater;

            // The same handler serves the dependency search, the include prompt and the adding of
            // dependencies, which run in that order across the two background steps.
            mDependenciesHandler = new DependenciesHandler(
                mWkInfo, mView, new UndoChangesDependenciesChecker());
        }

        internal void ClearHasAllMergeChangesRequiredError()
        {
            mbHasAllMergeChangesRequiredError = false;
        }

        internal void Undo(
            List<ChangeInfo> changesToUndo,
            List<ChangeInfo> dependenciesCandidates,
            int pendingMergeLinksCount,
            bool bKeepLocalChanges,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.SearchingDependencies));

            bool bIsLoadingDeletedChangeset = false;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The deleted-changeset result goes into a captured local so the
                    // after-operation delegate, which runs later, can choose the path.
                    // Dependencies are searched only when the changeset still exists.
                    bIsLoadingDeletedChangeset = Plastic.API.IsWorkingChangesetDeleted(mWkInfo);
                    if (!bIsLoadingDeletedChangeset)
                        mDependenciesHandler.SearchDependencies(changesToUndo, dependenciesCandidates);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (!bIsLoadingDeletedChangeset)
                    {
                        UndoWithDependencies(
                            changesToUndo,
                            pendingMergeLinksCount,
                            bKeepLocalChanges,
                            endOperationDelegate,
                            successOperationDelegate);
                        return;
                    }

                    // For a deleted changeset the user is asked to undo everything. The message
                    // variant depends on whether any dependency candidates exist, and declining
                    // ends the operation without calling either delegate.
                    if (!UsersWantsUndoAllForDeletedChangeset(dependenciesCandidates.Count > 0))
                        return;

                    // The candidates are merged into the changes to undo so everything goes in one
                    // call. The private Undo then runs with the deleted flag set, which skips its
                    // own confirmation.
                    changesToUndo.AddRange(dependenciesCandidates);
                    dependenciesCandidates = new List<ChangeInfo>(0);
                    Undo(changesToUndo,
                         pendingMergeLinksCount,
                         bKeepLocalChanges,
                         bIsLoadingDeletedChangeset,
                         endOperationDelegate,
                         successOperationDelegate);
                });
        }

        bool UsersWantsUndoAllForDeletedChangeset(bool hasUncheckedChanges)
        {
            PlasticLocalization.Name messageName = hasUncheckedChanges ?
                PlasticLocalization.Name.UndoAllDependenciesForDeletedMessage :
                PlasticLocalization.Name.UndoAllForDeletedMessage;

            return GuiMessage.ShowYesNoMessage(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                PlasticLocalization.GetString(messageName),
                GuiMessage.GuiMessageType.Question);
        }

        internal void UndoUnchanged(
            List<ChangeInfo> changesToUndo,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            // A null list returns before the user is asked anything.
            if (changesToUndo == null)
                return;

            if (!UserWantsUndoUnchanged())
                return;

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.UndoingUnchanged));

            // Stays null when nothing was undone, and AfterUndoOperation then returns at once.
            List<string> pathsToProceed = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    pathsToProceed = PerformUndoUnchanged(mWkInfo, changesToUndo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    else
                        AfterUndoOperation(
                            changesToUndo, pathsToProceed, false,
                            endOperationDelegate, successOperationDelegate);
                });
        }

        void UndoWithDependencies(
            List<ChangeInfo> selectedItems,
            int pendingMergeLinksCount,
            bool bKeepLocalChanges,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            // When IncludeDependencies returns false, the undo stops here: no progress is shown
            // and no delegate is called.
            if (!mDependenciesHandler.IncludeDependencies(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoButton)))
            {
                return;
            }

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ApplyingDependencies));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The same list is then handed to Undo, so whatever
                    // AddDependenciesToSelectedItems puts into it is undone as well.
                    mDependenciesHandler.AddDependenciesToSelectedItems(selectedItems);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    Undo(selectedItems,
                        pendingMergeLinksCount,
                        bKeepLocalChanges,
                        false,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        void Undo(
            List<ChangeInfo> selectedItems,
            int pendingMergeLinksCount,
            bool bKeepLocalChanges,
            bool bIsLoadingDeletedChangeset,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            if (selectedItems == null)
                return;

            // The confirmation uses the item count and the pending merge link count. On the
            // deleted-changeset path the user already confirmed, so it is skipped.
            if (!bIsLoadingDeletedChangeset &&
                !UserWantsUndo(selectedItems.Count, pendingMergeLinksCount))
            {
                return;
            }

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.UndoingPendingChanges));

            List<string> pathsToProceed = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    pathsToProceed = PerformUndo(
                        mWkInfo, selectedItems, bKeepLocalChanges, bIsLoadingDeletedChangeset);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    AfterUndoOperation(
                        selectedItems,
                        pathsToProceed,
                        bIsLoadingDeletedChangeset,
                        endOperationDelegate,
                        successOperationDelegate);

                    // For a deleted changeset, AfterUndoOperation returned before refreshing or
                    // calling the delegates, so a normal workspace update runs next and receives
                    // them instead.
                    if (!bIsLoadingDeletedChangeset)
                        return;

                    UpdateWorkspace(mWkInfo, mWindow, mSwitcher,
                        mMergeViewLauncher, mUpdateReport,
                        mPendingChangesUpdater, mIncomingChangesUpdater,
                        mShelvedChangesUpdater,
                        mWorkspaceModeNotificationUpdater,
                        endOperationDelegate, successOperationDelegate);
                });
        }

        static void UpdateWorkspace(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IUpdateReport updateReport,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            // The update is built from the same collaborators this operation was given.
            UpdateWorkspaceOperation updateWorkspaceWorkspaceOperation = new UpdateWorkspaceOperation(
                wkInfo, workspaceWindow, switcher,
                mergeViewLauncher, updateReport,
                pendingChangesUpdater, incomingChangesUpdater,
                shelvedChangesUpdater,
                workspaceModeNotificationUpdater);

            updateWorkspaceWorkspaceOperation.Run(
                UpdateWorkspaceOperation.UpdateType.Normal,
                endOperationDelegate, successOperationDelegate);
        }

        List<string> PerformUndo(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> selectedItems,
            bool bKeepLocalChanges,
            bool bIsLoadingDeletedChangeset)
        {
            ITransactionManager transactionManager = TransactionManager.Get();

            // The lock is taken first and released last, in the outer finally. That way it is
            // freed even when the transaction or the undo throws.
            transactionManager.LockWorkspace(
                mWkInfo, LockingOperationType.TransactionalOperation);
            try
            {
                // Reset on every run so the flag describes only this attempt.
                mbHasAllMergeChangesRequiredError = false;

                // Installs WorkingWithoutBranchResolver for the duration of the undo. The previous
                // resolver is kept so the finally block can restore it.
                IWorkingBranchIdResolver wkBranchIdResolver =
                    WorkingBranchResolverProvider.SetCustomWorkingBranchResolver(
                        wkInfo, new WorkingWithoutBranchResolver());

                try
                {
                    transactionManager.CreateMainWorkspaceTransaction(
                        wkInfo, LockingOperationType.TransactionalOperation);

                    try
                    {
                        LocalChangesApplierResult result = ApplyLocalChanges.Apply(
                            wkInfo, selectedItems, ApplyLocalChanges.Operation.UndoCheckout);

                        // A null result returns null without calling UndoCheckout, and
                        // AfterUndoOperation then skips all refreshing.
                        if (result == null)
                            return null;

                        Plastic.API.UndoCheckout(wkInfo, result.PendingChangesPaths,
                            result.SkippedLocks, GetUndoModifiers(bKeepLocalChanges, bIsLoadingDeletedChangeset));

                        transactionManager.CommitMainWorkspaceTransaction(wkInfo);

                        return result.PendingChangesPaths;
                    }
                    catch (Exception ex)
                    {
                        // Records whether the failure was the partial-undo error so callers can
                        // read HasAllMergeChangesRequiredError. The transaction is then rolled
                        // back and the exception rethrown so the waiter reports it.
                        mbHasAllMergeChangesRequiredError = ex is
                            CannotPerformPartialUndoException;

                        transactionManager.RollbackMainWorkspaceTransaction(wkInfo);

                        throw;
                    }
                }
                finally
                {
                    WorkingBranchResolverProvider.RestoreCustomWorkingBranchResolver(
                        wkInfo, wkBranchIdResolver);
                }
            }
            finally
            {
                transactionManager.UnlockWorkspace(wkInfo);
            }
        }

        List<string> PerformUndoUnchanged(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> selectedItems)
        {
            List<string> pathsToUndo = GetPathsToUndoUnchanged(selectedItems);

            // With no qualifying paths, nothing is sent to the server and null signals that
            // nothing was done.
            if (pathsToUndo.Count == 0)
                return null;

            return Plastic.API.UndoUnchanged(wkInfo, pathsToUndo);
        }

        static List<string> GetPathsToUndoUnchanged(List<ChangeInfo> selectedItems)
        {
            List<string> result = new List<string>();

            foreach (ChangeInfo item in selectedItems)
            {
                // Items for which ContainsOther reports true against Added | Dir are left out.
                // Every other item contributes its full path.
                if (ChangeTypesOperator.ContainsOther(
                        item.ChangeTypes,
                        ChangeTypes.Added | ChangeTypes.Dir))
                {
                    continue;
                }

                result.Add(item.GetFullPath());
            }

            return result;
        }

        void AfterUndoOperation(
            List<ChangeInfo> selectedItems,
            List<string> pathsToProceed,
            bool bIsLoadingDeletedChangeset,
            System.Action endOperationDelegate,
            System.Action successOperationDelegate)
        {
            if (pathsToProceed == null)
                return;

            // The checked state and pending check marks for the undone items are cleared before
            // anything is refreshed.
            mView.CleanCheckedElements(selectedItems);
            mView.ClearChangesToCheck(pathsToProceed);

            // The merge view is disabled unless the incoming changes view is the active one.
            if (!mSwitcher.IsIncomingChangesView())
                mSwitcher.DisableMergeView();

            if (bIsLoadingDeletedChangeset)
                return;

            // Each updater may be null and is then skipped. After the three views refresh, the end
            // delegate runs before the success delegate.
            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            if (mIncomingChangesUpdater != null)
                mIncomingChangesUpdater.Update(DateTime.Now);

            if (mShelvedChangesUpdater != null)
                mShelvedChangesUpdater.Update(DateTime.Now);

            mWindow.RefreshView(ViewType.BranchExplorerView);
            mWindow.RefreshView(ViewType.ItemsView);
            mWindow.RefreshView(ViewType.LocksView);

            if (endOperationDelegate != null)
                endOperationDelegate();

            if (successOperationDelegate != null)
                successOperationDelegate();
        }

        bool UserWantsUndo(int elementsCount, int pendingMergeLinksCount)
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                GetUndoRequestMessage(elementsCount, pendingMergeLinksCount),
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoButton));
        }

        bool UserWantsUndoUnchanged()
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoUnchangedRequestMessage),
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoButton));
        }

        string GetUndoRequestMessage(int elementsCount, int pendingMergeLinksCount)
        {
            // Without merge links the plain undo message is used. For example, 3 items and 0 links
            // give UndoRequestMessagePlural with 3, while 1 item and 2 links give
            // UndoWithMergeLinkMessageSingular.
            if (pendingMergeLinksCount == 0)
            {
                return elementsCount == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessageSingular) :
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.UndoRequestMessagePlural, elementsCount);
            }

            return elementsCount == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoWithMergeLinkMessageSingular) :
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.UndoWithMergeLinkMessagePlural, elementsCount);
        }

        UndoCheckoutModifiers GetUndoModifiers(bool bKeepLocalChanges, bool bIsLoadingDeletedChangeset)
        {
            // Calling undo checkout with -onlyfsmodified, should prevent
            // the database from locking exclusively during the operation,
            // and should be faster in most cases as it needs to resolve
            // less paths in the DB.
            UndoCheckoutModifiers result = UndoCheckoutModifiers.OnlyFileSystemModified;

            // The flags combine bitwise. For example, keeping local changes on a deleted changeset
            // gives OnlyFileSystemModified | KeepLocal | LoadingDeletedChangeset.
            if (bKeepLocalChanges)
                result |= UndoCheckoutModifiers.KeepLocal;

            if (bIsLoadingDeletedChangeset)
                result |= UndoCheckoutModifiers.LoadingDeletedChangeset;

            return result;
        }

        /// <summary>
        /// The only field that changes after construction. PerformUndo writes it on the background
        /// thread.
        /// </summary>
        bool mbHasAllMergeChangesRequiredError;

        readonly DependenciesHandler mDependenciesHandler;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly IWorkspaceModeNotificationUpdater mWorkspaceModeNotificationUpdater;
        readonly IUpdateReport mUpdateReport;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IProgressControls mProgressControls;
        readonly IPendingChangesView mView;
        readonly IViewSwitcher mSwitcher;
        readonly IWorkspaceWindow mWindow;
        readonly WorkspaceInfo mWkInfo;
    }
}
