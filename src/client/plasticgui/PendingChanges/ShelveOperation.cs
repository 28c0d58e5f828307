/*
 * Shelves the selected pending changes through a chain of stages, each run by a ThreadWaiter. Work
 * runs in the thread delegate, and the after delegate hides progress and starts the next stage.
 * The stages are: search dependencies and add them to the selection, ask whether to undo or keep
 * local changes, apply local changes to get the paths to shelve, call Plastic.API.ShelveChanges,
 * optionally undo the shelved changes, then refresh views and fire callbacks. Any exception is
 * displayed and ends the chain, so later stages and callbacks do not run. Values produced on the
 * worker thread reach the after delegate through captured locals or ThreadSafeValue holders.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.CheckIn;
using Codice.Client.Commands.CheckIn;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow.PendingChanges.Changelists;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class ShelveOperation
    {
        public ShelveOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IViewSwitcher switcher,
            IPendingChangesView view,
            IProgressControls progressControls,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mSwitcher = switcher;
            mView = view;
            mProgressControls = progressControls;
            mPendingChangesUpdater = pendingChangesUpdater;

            // Dependency detection reuses the checkin dependency checker, so shelving pulls in the
            // same related changes a checkin would.
            mDependenciesHandler = new DependenciesHandler(
                mWkInfo, mView, new CheckinChangesDependenciesChecker());
        }

        internal void Shelve(
            List<ChangeInfo> changesToShelve,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            Action dontAskAgainUndoLinkClick,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // progressText is captured by both delegates. The worker reassigns it, and the UI
            // progress delegate shows whichever text is current on each tick.
            string progressText = PlasticLocalization.GetString(PlasticLocalization.Name.SearchingDependencies);

            mProgressControls.ShowProgress(progressText);
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    mDependenciesHandler.SearchDependencies(
                        changesToShelve, dependenciesCandidates);

                    progressText = PlasticLocalization.GetString(PlasticLocalization.Name.ApplyingDependencies);
                    // changesToShelve is handed on as is, so whatever this call adds to it is
                    // shelved together with the user's selection.
                    mDependenciesHandler.AddDependenciesToSelectedItems(changesToShelve);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);

                        // Only this first stage refreshes pending changes after a failure; later
                        // stages just display the error.
                        if (mPendingChangesUpdater != null)
                            mPendingChangesUpdater.Update(DateTime.Now);

                        return;
                    }

                    ShelveWithLocalChanges(
                        changesToShelve, comment,
                        dontAskAgainUndoLinkClick,
                        undoEndOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate);
                },
                /*uiProgressDelegate*/ delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        void ShelveWithLocalChanges(
            List<ChangeInfo> selectedItems,
            string comment,
            Action dontAskAgainUndoLinkClick,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // An empty selection ends the chain without showing progress or calling any delegate.
            if (selectedItems == null || selectedItems.Count == 0)
                return;

            UndoShelveBehavior undoBehavior =
                UndoChangesAfterShelve.AskUser(dontAskAgainUndoLinkClick);

            // Ask here means the dialog was dismissed without choosing undo or keep, so the shelve
            // is abandoned before any workspace work starts.
            if (undoBehavior == UndoShelveBehavior.Ask)
                return;

            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.ApplyLocalChanges));

            // These holders carry results from the worker thread to the after delegate; both stay
            // null when Apply returns null.
            ThreadSafeValue<string[]> pathsToShelve = new ThreadSafeValue<string[]>();
            ThreadSafeValue<List<string>> localPathsToInclude = new ThreadSafeValue<List<string>>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                LocalChangesApplierResult resultLocalChanges = ApplyLocalChanges.Apply(
                    mWkInfo, selectedItems, ApplyLocalChanges.Operation.Shelve);

                pathsToShelve.Value = (resultLocalChanges == null)
                    ? null
                    : resultLocalChanges.PendingChangesPaths.ToArray();

                // Paths from the ignored errors are sent to the shelve call and later to the undo
                // call as extra local paths to include.
                localPathsToInclude.Value = (resultLocalChanges == null)
                    ? null
                    : GetPathsNotCheckedOutWithLockErrors.Get(resultLocalChanges.IgnoredErrors);
            },
            /*afterOperationDelegate*/ delegate
            {
                mProgressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                // A null apply result ends the chain silently, with no error and no callbacks.
                if (pathsToShelve.Value == null)
                    return;

                // The array is copied into a new list because the later shelve and undo stages
                // take a List<string>.
                Shelve(selectedItems,
                   new List<string>(pathsToShelve.Value),
                   comment, localPathsToInclude.Value,
                   undoEndOperationDelegate,
                   endOperationDelegate,
                   successOperationDelegate,
                   undoBehavior == UndoShelveBehavior.UndoChanges);
            });
        }

        void Shelve(
            List<ChangeInfo> selectedItems,
            List<string> pathsToProceed,
            string comment,
            List<string> localPathsToInclude,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate,
            bool bUserWantsUndoChangesAfterShelve)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.ShelvingPendingChanges));

            // result stays null if ShelveChanges throws; the after delegate then shows the
            // exception and stops before saving the comment.
            CheckinResult result = null;
            string defaultComment = string.Empty;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    result = Plastic.API.ShelveChanges(
                        mWkInfo, pathsToProceed.ToArray(), comment, localPathsToInclude);

                    // The default comment header is read in the worker right after shelving and
                    // applied to the view in the after delegate.
                    defaultComment = GetDefaultComment.GetHeaderStr(mWkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (result == null)
                        return;

                    // The comment enters the recent-comments history only after a shelve has
                    // returned a result.
                    SaveShelveComment(comment);
                    mView.SetDefaultComment(defaultComment);

                    // With keep-changes, the undo stage is skipped and the workspace keeps its
                    // pending changes.
                    if (!bUserWantsUndoChangesAfterShelve)
                    {
                        Finish(result, endOperationDelegate, successOperationDelegate);
                        return;
                    }

                    UndoChangesAndFinish(
                        selectedItems,
                        pathsToProceed,
                        localPathsToInclude,
                        result,
                        undoEndOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        /// <summary>
        /// Reverts the shelved paths in the workspace, then clears the view's checked state for
        /// them before finishing.
        /// </summary>
        void UndoChangesAndFinish(
            List<ChangeInfo> selectedItems,
            List<string> pathsToProceed,
            List<string> localPathsToInclude,
            CheckinResult result,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.UndoingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    UndoShelvedChanges.Undo(
                        mWkInfo, pathsToProceed, localPathsToInclude);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The undo callback runs before the view is cleaned, and only when the undo
                    // succeeded.
                    if (undoEndOperationDelegate != null)
                        undoEndOperationDelegate();

                    mView.CleanCheckedElements(selectedItems);
                    mView.ClearChangesToCheck(pathsToProceed);

                    // The merge view is disabled unless the switcher reports the incoming changes
                    // view.
                    if (!mSwitcher.IsIncomingChangesView())
                        mSwitcher.DisableMergeView();

                    mWindow.RefreshView(ViewType.ItemsView);

                    Finish(result, endOperationDelegate, successOperationDelegate);
                });
        }

        /// <summary>
        /// Last stage on both paths. endOperationDelegate runs before the result check, while
        /// comments are cleared and successOperationDelegate gets the repository spec and last
        /// created changeset id only when there is a result.
        /// </summary>
        void Finish(
            CheckinResult result,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            mWindow.RefreshView(ViewType.ShelvesView);
            mWindow.RefreshView(ViewType.BranchExplorerView);
            mWindow.RefreshView(ViewType.ItemsView);
            mWindow.RefreshView(ViewType.LocksView);

            if (endOperationDelegate != null)
                endOperationDelegate();

            if (result == null)
                return;

            mView.ClearComments();
            if (successOperationDelegate != null)
                successOperationDelegate(result.RepSpec, result.LastCreatedChangesetId);
        }

        /// <summary>
        /// Stores the comment in the recent-comments history under SAVE_COMMENTS_KEY for this
        /// workspace id, capped at the configured CommentsHistorySize.
        /// </summary>
        void SaveShelveComment(string value)
        {
            RecentCommentsSettings.SaveRecentComment(
                PlasticGuiConfig.GetConfigFile(),
                SAVE_COMMENTS_KEY,
                mWkInfo.Id,
                PlasticGuiConfig.Get().Configuration.CommentsHistorySize,
                value);
        }

        const string SAVE_COMMENTS_KEY = "PendingChangesView";

        readonly DependenciesHandler mDependenciesHandler;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IProgressControls mProgressControls;
        readonly WorkspaceInfo mWkInfo;
        readonly IWorkspaceWindow mWindow;
        readonly IPendingChangesView mView;
        readonly IViewSwitcher mSwitcher;
    }
}
