/*
 * Drives an incoming-changes view: it works out which server changes the workspace lacks, shows
 * them as a categorized tree, and then downloads or merges the items the user picks. Refresh
 * applies local changes in memory, computes the out-of-date items, writes back only the local
 * changes those items involve, and builds the tree with user names and changeset comments filled
 * in. The merge methods send the picked items or conflicts to IOutOfDateItemsOperations and report
 * progress while they run. Each operation runs its work in a ThreadWaiter delegate and then
 * updates the UI in an after delegate. The flags, tree, branch and progress fields are shared
 * across these operations.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using static Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime;
using Codice.Client.BaseCommands.Merge;
using ApplyWorkspaceLocalChanges = Codice.Client.BaseCommands.Merge.ApplyWorkspaceLocalChanges;
using ApplyLocalChanges = PlasticGui.WorkspaceWindow.Merge.ApplyLocalChanges;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.Client.Common;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI;
using Codice.Client.GameUI.Trees;
using Codice.Client.GameUI.Update;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Update.Partial;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;
using static Codice.Client.GameUI.Update.OutOfDateCalculator;
using Codice.LogWrapper;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using GluonGui.WorkspaceWindow.Views;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    /// <summary>
    /// Holds the state of one incoming-changes view for one workspace. The nested classes are the
    /// default implementations of the interfaces that the constructor takes, so tests can swap in
    /// their own.
    /// </summary>
    public class IncomingChangesViewLogic
    {
        /// <summary>
        /// Applies local changes in two phases. ApplyForCalculation works in memory and only feeds
        /// the calculation. ApplyForProcessing then writes back the subset that
        /// FilterAppliedLocalChangesToKeep keeps.
        /// </summary>
        public class ApplyGluonWorkspaceLocalChanges : IApplyWorkspaceLocalChanges
        {
            /// <summary>
            /// Uses the same moved-matching options as ApplyForProcessing, so moves are detected
            /// the same way when computing and when writing back.
            /// </summary>
            public ApplyWorkspaceLocalChanges.ResultForGluon ApplyForCalculation(
                WorkspaceInfo wkInfo)
            {
                return ApplyWorkspaceLocalChanges.ApplyInMemoryForGluon(
                    wkInfo, ApplyLocalChanges.GetGluonMovedMatchingOptions());
            }

            public bool ApplyForProcessing(
                WorkspaceInfo wkInfo,
                List<ChangeInfo> changeInfos,
                out List<ItemError> ignoredErrors)
            {
                return ApplyWorkspaceLocalChanges.ApplyForGluon(
                    wkInfo,
                    changeInfos,
                    ApplyLocalChanges.GetGluonMovedMatchingOptions(),
                    out ignoredErrors);
            }

            /// <summary>
            /// Narrows the applied local changes to those the InvolvedChangedItems list names.
            /// Refresh fills that list with GetItems before it calls this.
            /// </summary>
            public List<ChangeInfo> FilterAppliedLocalChangesToKeep(
                List<ChangeInfo> changeInfos,
                InvolvedChangedItems involvedChangedItems)
            {
                return CalculateLocalChangesInvolvedInUpdate.Calculate(
                    changeInfos, involvedChangedItems);
            }
        }

        /// <summary>
        /// Default IOutOfDateItemsOperations, a thin layer over OutOfDateUpdater and
        /// OutOfDateUpdate that uses the current connection's workspace tree handler.
        /// </summary>
        public class OutOfDateItemsOperations : IOutOfDateItemsOperations
        {
            OutOfDateItems IOutOfDateItemsOperations.GetItems(
                WorkspaceInfo wkInfo,
                ConfigurationTreeNode localTree,
                TreeChangedNode changedTree,
                List<ErrorMessage> errorMessages,
                InvolvedChangedItems involvedChangedItems)
            {
                // The head tree gives both the repository spec of its root and the server-side
                // tree that the converted local tree is compared against.
                GameUITreeContent headTree = TreeLoader.GetHeadTree(wkInfo);

                return OutOfDateUpdater.CalculateOutOfDateItemsWithTrees(
                    wkInfo,
                    headTree.RootRepInfo.GetRepSpec(),
                    ConvertConfigurationTreeNode.ToTreeNode(localTree),
                    headTree.Tree, changedTree,
                    errorMessages,
                    involvedChangedItems,
                    GetOutOfDateCalculatorOptions.ForWorkspace(wkInfo));
            }

            /// <summary>
            /// Drops from the out-of-date items any changed item whose checkout was ignored, so
            /// Refresh does not offer a download for it.
            /// </summary>
            void IOutOfDateItemsOperations.FilterItemsThatCannotBeCheckedout(
                WorkspaceInfo wkInfo,
                OutOfDateItems items,
                List<ItemError> ignoredCheckouts)
            {
                // With no ignored checkouts there is nothing to remove, so the tree handler is
                // never fetched.
                if (ignoredCheckouts == null || ignoredCheckouts.Count == 0)
                    return;

                IWorkspaceTreeHandler handler =
                    CmConnection.Get().GetWorkspaceTreeHandler();

                MountPointId mountId;

                foreach (ItemError item in ignoredCheckouts)
                {
                    // Resolves the workspace path to an item id and, through the out parameter,
                    // its mount. The single mountId variable is overwritten on each pass.
                    object itemId = handler.GetItemIdWithMountPointIdFromPath(
                        wkInfo, item.Path, out mountId);

                    // A path that resolves to no item is skipped and leaves the out-of-date items
                    // unchanged.
                    if (itemId == null)
                        continue;

                    items.RemoveChanged(mountId, itemId);
                }
            }

            /// <summary>
            /// Downloads the chosen items and merges the given file conflicts. Progress goes to
            /// updateProgress and solved conflicts are recorded in solvedFileConflicts, which the
            /// UI progress delegate polls.
            /// </summary>
            List<OutOfDateItemsByMount> IOutOfDateItemsOperations.MergeItems(
                WorkspaceInfo wkInfo,
                List<OutOfDateItemsByMount> outOfDateItems,
                List<GluonFileConflict> fileConflicts,
                UpdateProgress updateProgress,
                MergeSolvedFileConflicts solvedFileConflicts,
                IToolLauncher toolLauncher)
            {
                return OutOfDateUpdater.ExecuteForItems(
                    wkInfo,
                    outOfDateItems,
                    fileConflicts,
                    updateProgress,
                    solvedFileConflicts,
                    toolLauncher);
            }

            /// <summary>
            /// Resolves only file conflicts, taking the given contributor type as the merge source.
            /// </summary>
            void IOutOfDateItemsOperations.MergeConflicts(
                WorkspaceInfo wkInfo,
                MergeContributorType contributorType,
                IToolLauncher toolLauncher,
                List<GluonFileConflict> fileConflicts,
                UpdateProgress updateProgress,
                MergeSolvedFileConflicts solvedFileConflicts)
            {
                OutOfDateUpdate.ResolveFileConflicts(
                    wkInfo,
                    contributorType,
                    fileConflicts,
                    updateProgress,
                    solvedFileConflicts,
                    CmConnection.Get().GetWorkspaceTreeHandler(),
                    toolLauncher);
            }
        }

        /// <summary>
        /// Turns a SEID into a display name for a given server, through the shared UserInfo
        /// instance.
        /// </summary>
        public class ResolveUserName : IResolveUserName
        {
            string IResolveUserName.GetUserNameFromSEID(
                string server, SEID seid)
            {
                return UserInfo.Get().GetNameFromSeidOnServer(server, seid);
            }
        }

        /// <summary>
        /// Default working-branch lookup. Refresh stores its result as a baseline, and AutoRefresh
        /// compares a fresh result against that baseline.
        /// </summary>
        public class GetWorkingBranch : IGetWorkingBranch
        {
            BranchInfo IGetWorkingBranch.GetWorkingBranch(WorkspaceInfo wkInfo)
            {
                return OverlappedCalculator.GetWorkingBranch(wkInfo);
            }
        }

        /// <summary>
        /// Only stores its arguments. The code null-checks pendingChangesUpdater,
        /// incomingChangesUpdater, newChangesInWk and displayExceptionFunc before each use, so they
        /// may be null; the other dependencies are used directly.
        /// </summary>
        public IncomingChangesViewLogic(
            WorkspaceInfo wkInfo,
            GluonGui.ViewHost viewHost,
            IIncomingChangesView incomingChangesView,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            CheckIncomingChanges.IUpdateIncomingChanges updateIncomingChanges,
            IUpdateProgress updateProgressPanel,
            IUpdateReport updateReport,
            IApplyWorkspaceLocalChanges applyWorkspaceLocalChanges,
            IOutOfDateItemsOperations outOfDateItemsOperations,
            IGetWorkingBranch getWorkingBranch,
            IResolveUserName resolveUserName,
            IResolveChangeset resolveChangeset,
            INewChangesInWk newChangesInWk,
            Action<Exception> displayExceptionFunc)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mIncomingChangesView = incomingChangesView;
            mGuiMessage = guiMessage;
            mProgressControls = progressControls;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mUpdateIncomingChanges = updateIncomingChanges;
            mUpdateProgressPanel = updateProgressPanel;
            mUpdateReport = updateReport;
            mApplyWorkspaceLocalChanges = applyWorkspaceLocalChanges;
            mOutOfDateItemsOperations = outOfDateItemsOperations;
            mGetWorkingBranch = getWorkingBranch;
            mResolveUserName = resolveUserName;
            mResolveChangeset = resolveChangeset;
            mNewChangesInWk = newChangesInWk;
            mDisplayExceptionFunc = displayExceptionFunc;
        }

        /// <summary>
        /// Reads the tree built by the last Refresh, which stays null until a Refresh work delegate
        /// has run.
        /// </summary>
        public List<IncomingChangeInfo> GetCheckedChanges()
        {
            return CheckedIncomingChanges.Get(mIncomingChangesTree);
        }

        public string GetProcessMergesButtonText()
        {
            return BuildProcessMergesButtonText.Get(mIncomingChangesTree);
        }

        /// <summary>
        /// Flags the progress object of the latest merge. The progress delegate then sees
        /// IsCanceled and shows the canceling text.
        /// </summary>
        public void Cancel()
        {
            mUpdateProgress.Cancel();
        }

        /// <summary>
        /// Called with the current time, likely on a timer. It fetches the working branch in a
        /// background delegate and refreshes only when NeedToAutoRefreshView reports new workspace
        /// changes or a branch or changeset switch.
        /// </summary>
        public void AutoRefresh(DateTime now)
        {
            // For 60 seconds after a failed Refresh, auto-refresh is skipped so a failure does not
            // repeat on every tick. A failure inside AutoRefresh itself does not set the
            // timestamp.
            if (IsAutoRefreshDisabledBecauseExceptionHappened(
                    now, mDateTimeLastExceptionRaisedDuringRefresh))
            {
                mLog.WarnFormat(
                    "AutoRefresh returning because an exception happened in the last {0} seconds",
                    MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION);
                return;
            }

            BranchInfo newWorkingBranch = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    newWorkingBranch = mGetWorkingBranch.GetWorkingBranch(mWkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // If the branch lookup fails, the exception is shown and no refresh is
                    // attempted.
                    if (waiter.Exception != null)
                    {
                        DisplayException(waiter.Exception, mIncomingChangesView, mDisplayExceptionFunc);
                        return;
                    }

                    // Compares against mWorkingBranch, which the last successful Refresh stored.
                    // Refresh still does nothing if a refresh or merge is already running.
                    if (NeedToAutoRefreshView(
                            mNewChangesInWk, mWorkingBranch, newWorkingBranch))
                    {
                        Refresh();
                    }
                });
        }

        /// <summary>
        /// Rebuilds the whole incoming-changes tree. It returns at once if a refresh or a merge is
        /// in progress, so the shared fields are never rebuilt while a merge reads them.
        /// </summary>
        public void Refresh()
        {
            if (IsOperationRunning())
                return;

            // Cleared at the start of the after delegate, before the exception check, so a failed
            // refresh does not block later ones.
            mIsRefreshing = true;

            // NOTE: text rarely shown. Will appear too quickly. Just a safeguard
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CalculatingIncomingChanges));

            // Written by the work delegate at each stage and read by the progress delegate, so the
            // progress label follows the current step.
            string progressText = string.Empty;

            bool hasAppliedLocalChanges = false;

            OutOfDateItems outOfDateItems = null;

            List<ErrorMessage> errorMessages = new List<ErrorMessage>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.ApplyingLocalChanges);

                    // The in-memory pass yields the local tree and the changed tree that the
                    // out-of-date calculation needs, and the list of local changes that were
                    // applied.
                    ApplyWorkspaceLocalChanges.ResultForGluon applyResult =
                        mApplyWorkspaceLocalChanges.ApplyForCalculation(mWkInfo);

                    // Detected is called here and its result is ignored. AutoRefresh uses the
                    // result of the same call to decide whether to refresh.
                    if (mNewChangesInWk != null)
                        mNewChangesInWk.Detected();

                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CalculatingIncomingChanges);

                    // Starts empty. GetItems fills it, and FilterAppliedLocalChangesToKeep then
                    // reads it, so that call must come after GetItems.
                    InvolvedChangedItems involvedChangedItems = new InvolvedChangedItems();

                    outOfDateItems = mOutOfDateItemsOperations.GetItems(
                        mWkInfo,
                        applyResult.LocalTree,
                        applyResult.ChangedTree,
                        errorMessages,
                        involvedChangedItems);

                    List<ChangeInfo> appliedChangesToKeep = null;

                    // Filtering happens only if the in-memory pass applied something. Otherwise
                    // appliedChangesToKeep stays null and nothing is written back.
                    if (applyResult.AppliedChanges != null &&
                        applyResult.AppliedChanges.Count > 0)
                    {
                        appliedChangesToKeep =
                            mApplyWorkspaceLocalChanges.FilterAppliedLocalChangesToKeep(
                                applyResult.AppliedChanges, involvedChangedItems);
                    }

                    List<ItemError> ignoredCheckouts = null;

                    // hasAppliedLocalChanges stays false unless a non-empty subset was actually
                    // processed. The after delegate uses it to decide whether to update
                    // notifications and pending changes.
                    if (appliedChangesToKeep != null &&
                        appliedChangesToKeep.Count > 0)
                    {
                        hasAppliedLocalChanges =
                            mApplyWorkspaceLocalChanges.ApplyForProcessing(
                                mWkInfo,
                                appliedChangesToKeep,
                                out ignoredCheckouts);
                    }

                    // Each ignored checkout is shown to the user as an error message and is also
                    // removed from the items offered for download.
                    if (ignoredCheckouts != null)
                    {
                        foreach (ItemError itemError in ignoredCheckouts)
                        {
                            errorMessages.Add(new ErrorMessage(
                                itemError.Path,
                                itemError.Error));
                        }

                        mOutOfDateItemsOperations.FilterItemsThatCannotBeCheckedout(
                            mWkInfo, outOfDateItems, ignoredCheckouts);
                    }

                    // Stored so the progress delegates of later merges can report conflicts solved
                    // against the total found here.
                    mTotalFileConflictsCount = outOfDateItems.GetFileConflicts().Count;

                    // The baseline for HasWorkingBranchChanged is taken after the calculation, so
                    // it matches the data shown in the tree.
                    mWorkingBranch =
                        mGetWorkingBranch.GetWorkingBranch(mWkInfo);

                    // The same mCheckedStateManager instance is passed on every refresh. Items
                    // come sorted by path inside each mount.
                    mIncomingChangesTree = IncomingChangesTree.
                        BuildIncomingChangeCategories(
                            mCheckedStateManager,
                            outOfDateItems.GetOutOfDateItemsByMountList(
                                PathHelper.GetPathSorter()),
                            outOfDateItems.GetFileConflicts());

                    // Both lookups run in the work delegate, so their server round trips stay off
                    // the after delegate that updates the UI.
                    ResolveIncomingChangesUserNames(
                        mIncomingChangesTree, mResolveUserName);
                    ResolveIncomingChangesComments(
                        mIncomingChangesTree, mResolveChangeset);

                    // Paths become relative to the workspace root and are sorted before the view
                    // receives them.
                    FormatErrorMessages(
                        mWkInfo.ClientPath, errorMessages);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The flag is cleared and the progress UI hidden before the exception check,
                    // so these happen on both success and failure.
                    mIsRefreshing = false;
                    mIncomingChangesView.HideMessage();
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        // Recording the time makes AutoRefresh skip the next 60 seconds.
                        mDateTimeLastExceptionRaisedDuringRefresh = DateTime.Now;
                        DisplayException(waiter.Exception, mIncomingChangesView, mDisplayExceptionFunc);
                        return;
                    }

                    // The conflicts label starts at 0 solved out of every file conflict found. For
                    // example, 3 conflicts give 0 of 3.
                    mIncomingChangesView.UpdateData(
                        mIncomingChangesTree,
                        errorMessages,
                        BuildProcessMergesButtonText.Get(mIncomingChangesTree),
                        BuildFilesSummaryData.GetPendingConflictsLabelData(0,
                            outOfDateItems.GetFileConflicts().Count),
                        BuildFilesSummaryData.GetChangesToApplySummaryText(mIncomingChangesTree));

                    // An empty tree disables the process button and shows an informational
                    // message. It also returns early, so the notification and pending-changes
                    // update below are skipped even if local changes were applied.
                    if (mIncomingChangesTree.IsEmpty())
                    {
                        mIncomingChangesView.DisableProcessMergesButton();

                        mIncomingChangesView.ShowMessage(PlasticLocalization.
                            GetString(PlasticLocalization.Name.MergeNothingToDownloadForIncomingView),
                            /*isErrorMessage*/ false);
                        return;
                    }

                    // The notification and pending-changes view are updated only when local
                    // changes were actually written back to the workspace.
                    if (!hasAppliedLocalChanges)
                        return;

                    CheckIncomingChanges.UpdateNotification(
                        mWkInfo,
                        mUpdateIncomingChanges,
                        outOfDateItems.HasConflicts());

                    // Update Pending Changes in case some of the items appliedLocalChanges (if needed)
                    if (mPendingChangesUpdater != null)
                        mPendingChangesUpdater.Update(DateTime.Now);
                },
                /*progressOperationDelegate*/ delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Downloads the selected incoming changes and merges any conflicts among them. The
        /// optional delegates let the caller act before the operation starts, when it ends whether
        /// or not it failed, and only when it succeeds.
        /// </summary>
        public void ProcessMergesForItems(
            List<IncomingChangeInfo> incomingChanges,
            IToolLauncher toolLauncher,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdateProgress endOperationDelegate,
            Action successOperationDelegate)
        {
            // A selection made only of conflicts, and also an empty selection because
            // AreAllConflicts returns true for it, goes to the conflict-only path, which merges
            // with TotalChanges.
            if (AreAllConflicts(incomingChanges))
            {
                ProcessMergesForConflicts(
                    MergeContributorType.TotalChanges,
                    toolLauncher,
                    incomingChanges,
                    beforeStartingOperationDelegate,
                    endOperationDelegate,
                    successOperationDelegate);
                return;
            }

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            // It is cleared in the after delegate. While it is set, Refresh and AutoRefresh do
            // nothing.
            mIsProcessingMerge = true;

            mIncomingChangesView.ShowCancelButton();
            mUpdateProgressPanel.ShowNoCancelableProgress();

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ProcessingMerge));

            // Each merge gets a new progress object. Cancel, the progress delegate, the end
            // delegate and the update report all use this same instance.
            mUpdateProgress = new UpdateProgress();

            // MergeItems fills it as conflicts are solved. The progress delegate reads it to show
            // the current and solved conflicts.
            MergeSolvedFileConflicts solvedFileConflicts = new MergeSolvedFileConflicts();

            // Records the start time, so speed and remaining time can be worked out on each
            // progress tick.
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The selection is split into plain out-of-date items, grouped by mount, and
                    // file conflicts, and both go to a single MergeItems call.
                    List<OutOfDateItemsByMount> items = 
                        GetOutOfDateItemsByMount(incomingChanges);

                    List<GluonFileConflict> fileConflicts = 
                        GetGluonFileConflicts(incomingChanges);

                    mOutOfDateItemsOperations.MergeItems(
                        mWkInfo,
                        items,
                        fileConflicts,
                        mUpdateProgress,
                        solvedFileConflicts,
                        toolLauncher);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // UI teardown and the refresh of the pending, incoming and workspace-explorer
                    // views run before the exception check, so they also happen after a failure.
                    mIsProcessingMerge = false;

                    mIncomingChangesView.HideCancelButton();
                    mProgressControls.HideProgress();
                    mUpdateProgressPanel.EndProgress();

                    if (mPendingChangesUpdater != null)
                        mPendingChangesUpdater.Update(DateTime.Now);

                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mViewHost.RefreshView(ViewType.WorkspaceExplorerView);

                    // The end delegate receives the progress object even when the merge threw,
                    // because it runs before the exception check.
                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdateProgress);

                    // On failure, neither the success delegate nor the update report runs.
                    if (waiter.Exception != null)
                    {
                        DisplayException(waiter.Exception, mIncomingChangesView, mDisplayExceptionFunc);
                        return;
                    }

                    if (successOperationDelegate != null)
                        successOperationDelegate();

                    // Shows a report only if the update collected error messages. The user may
                    // then force the update of the listed paths.
                    ShowUpdateReportDialog(
                        mWkInfo,
                        mViewHost,
                        mGuiMessage,
                        mProgressControls,
                        mUpdateReport,
                        mUpdateProgress,
                        mUpdateProgressPanel,
                        mIncomingChangesUpdater);
                },
                /*progressOperationDelegate*/ delegate
                {
                    // Each tick refreshes both the update panel and the conflict progress in the
                    // view. The conflict part keeps only the conflicted entries of the selection.
                    mUpdateProgressPanel.RefreshProgress(
                        mUpdateProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            mWkInfo.ClientPath, mUpdateProgress, progressState));

                    IncomingChangesProgress(
                        mWkInfo.ClientPath,
                        mTotalFileConflictsCount,
                        GetFileConflicts(incomingChanges),
                        solvedFileConflicts,
                        mUpdateProgress,
                        mIncomingChangesView,
                        mProgressControls);
                });
        }

        /// <summary>
        /// Merges only file conflicts, taking contributorType as the merge source. Unlike
        /// ProcessMergesForItems, it neither drives the update progress panel nor shows an update
        /// report.
        /// </summary>
        public void ProcessMergesForConflicts(
            MergeContributorType contributorType,
            IToolLauncher toolLauncher,
            List<IncomingChangeInfo> fileConflicts,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdateProgress endOperationDelegate,
            Action successOperationDelegate)
        {
            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            mIsProcessingMerge = true;

            mIncomingChangesView.ShowCancelButton();

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ProcessingMerge));

            // A new progress object replaces the previous one, so Cancel acts on this operation.
            mUpdateProgress = new UpdateProgress();

            MergeSolvedFileConflicts solvedFileConflicts = new MergeSolvedFileConflicts();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Entries of other categories are dropped here, so only conflicts reach
                    // MergeConflicts.
                    List<GluonFileConflict> lastFileConflicts =
                        GetGluonFileConflicts(fileConflicts);

                    mOutOfDateItemsOperations.MergeConflicts(
                        mWkInfo,
                        contributorType,
                        toolLauncher,
                        lastFileConflicts,
                        mUpdateProgress,
                        solvedFileConflicts);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The after delegate follows the same order as in ProcessMergesForItems:
                    // restore the UI, refresh the views, call the end delegate, then check for the
                    // exception.
                    mIsProcessingMerge = false;

                    mIncomingChangesView.HideCancelButton();
                    mProgressControls.HideProgress();

                    if (mPendingChangesUpdater != null)
                        mPendingChangesUpdater.Update(DateTime.Now);

                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mViewHost.RefreshView(ViewType.WorkspaceExplorerView);

                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdateProgress);

                    if (waiter.Exception != null)
                    {
                        DisplayException(waiter.Exception, mIncomingChangesView, mDisplayExceptionFunc);
                        return;
                    }

                    if (successOperationDelegate != null)
                        successOperationDelegate();
                },
                /*progressOperationDelegate*/ delegate
                {
                    // The given list is passed on unfiltered, so the conflict count in the
                    // progress text is its full size.
                    IncomingChangesProgress(
                        mWkInfo.ClientPath,
                        mTotalFileConflictsCount,
                        fileConflicts,
                        solvedFileConflicts,
                        mUpdateProgress,
                        mIncomingChangesView,
                        mProgressControls);
                });
        }

        /// <summary>
        /// Sets the baseline that AutoRefresh compares the freshly read branch against.
        /// </summary>
        public void SetWorkingBranchForTesting(BranchInfo workingBranch)
        {
            mWorkingBranch = workingBranch;
        }

        /// <summary>
        /// Both flags are read and written only here and in the public entry points. The merge
        /// methods set mIsProcessingMerge but do not check this.
        /// </summary>
        bool IsOperationRunning()
        {
            return mIsRefreshing || mIsProcessingMerge;
        }

        /// <summary>
        /// Renders one progress tick for a conflict merge: a canceling message, or the current file
        /// with its number, plus the solved-conflicts label and list when there is anything to
        /// show.
        /// </summary>
        static void IncomingChangesProgress(
          string wkPath,
          int totalFileConflictsCount,
          List<IncomingChangeInfo> fileConflictsToSolve,
          MergeSolvedFileConflicts solvedFileConflicts,
          UpdateProgress updateProgress,
          IIncomingChangesView incomingChangesView,
          IProgressControls progressControls)
        {
            // Once canceled, only the canceling text appears. The labels and lists keep their last
            // values.
            if (updateProgress.IsCanceled)
            {
                progressControls.ShowProgress(PlasticLocalization.GetString(
                    PlasticLocalization.Name.CancelingMerge));
                return;
            }

            int currentFileConflictNum;
            List<IncomingChangeInfo> solvedFileConflictsList;
            IncomingChangeInfo currentFileConflict;

            // Works out from the solved-conflict tracker which entries are already solved and
            // which one is being merged now.
            ClassifyFileConflicts(
                fileConflictsToSolve,
                solvedFileConflicts,
                out currentFileConflictNum,
                out solvedFileConflictsList, out currentFileConflict);

            progressControls.ShowProgress(
                GetMergingFileProgressMessage(
                    wkPath,
                    currentFileConflict,
                    currentFileConflictNum,
                    fileConflictsToSolve.Count));

            // Before the tracker reports a current conflict, only the generic progress message is
            // shown. The view's labels are left untouched.
            if (solvedFileConflictsList.Count == 0 && currentFileConflict == null)
                return;

            // Counts solved conflicts against the total found by the last Refresh, not against the
            // selection. For example, 1 solved of 4 found shows 1 of 4 even if only 2 were
            // selected.
            incomingChangesView.UpdatePendingConflictsLabel(
                BuildFilesSummaryData.GetPendingConflictsLabelData(
                    solvedFileConflictsList.Count,
                    totalFileConflictsCount));

            incomingChangesView.UpdateSolvedFileConflicts(
                solvedFileConflictsList, currentFileConflict);
        }

        /// <summary>
        /// Does nothing when the update had no errors or the user does not ask to force it.
        /// Otherwise it runs a forced update of the chosen paths and passes along the errors the
        /// force does not cover.
        /// </summary>
        static void ShowUpdateReportDialog(
            WorkspaceInfo wkInfo,
            GluonGui.ViewHost viewHost,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            UpdateProgress progress,
            IUpdateProgress updateProgressNotifier,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            if (progress.ErrorMessages.Count == 0)
                return;

            UpdateReportResult result = updateReport.ShowUpdateReport(
                wkInfo, progress.ErrorMessages);

            if (!result.IsUpdateForcedRequested())
                return;

            UpdateForcedOperation updateForcedOperation =
                new UpdateForcedOperation(
                    wkInfo,
                    viewHost,
                    progress,
                    progressControls,
                    guiMessage,
                    updateProgressNotifier,
                    updateReport,
                    incomingChangesUpdater);

            updateForcedOperation.UpdateForced(
                result.UpdateForcedPaths, result.UnaffectedErrors);
        }

        /// <summary>
        /// Sends an exception to one of three places: client errors go inline into the view, and
        /// anything else goes to the supplied handler or, when none was given, to the global
        /// handler.
        /// </summary>
        static void DisplayException(
            Exception ex,
            IIncomingChangesView incomingChangesView,
            Action<Exception> displayExceptionFunc)
        {
            // in Cli mode we want to be able to show any exception and catch it in the method that
            // invoked the CommandLine...
            if (ex is CmClientException)
            {
                incomingChangesView.ShowMessage(ex.Message, /*isErrorMessage*/ true);
                return;
            }

            // The constructor may receive a null displayExceptionFunc, so the global
            // ExceptionsHandler is the fallback.
            if (displayExceptionFunc == null)
            {
                ExceptionsHandler.DisplayException(ex);
                return;
            }

            displayExceptionFunc(ex);
        }

        /// <summary>
        /// Fills the last-edited-by name of each change from its revision owner, using the server
        /// of the change's own mount.
        /// </summary>
        static void ResolveIncomingChangesUserNames(
            IncomingChangesTree tree, IResolveUserName resolveUserName)
        {
            if (tree.IsEmpty())
                return;

            foreach (IncomingChangeCategory category in tree.GetNodes())
            {
                foreach (IncomingChangeInfo incomingChange in category.GetChanges())
                {
                    RevisionInfo revision = incomingChange.GetRevision();

                    // Changes with no revision, or a revision without an owner, keep whatever name
                    // they had.
                    if (revision == null || revision.Owner == null)
                        continue;

                    incomingChange.SetLastEditedBy(resolveUserName.GetUserNameFromSEID(
                        incomingChange.GetMount().RepSpec.Server, revision.Owner));
                }
            }
        }

        /// <summary>
        /// Resolves comments in three steps. Changeset ids are grouped by repository so each
        /// repository is asked once, each change then reads its comment from the resolver, and the
        /// resolver is cleared last.
        /// </summary>
        static void ResolveIncomingChangesComments(
            IncomingChangesTree tree, IResolveChangeset resolveChangeset)
        {
            if (tree.IsEmpty())
                return;

            Dictionary<RepositorySpec, List<long>>
                changesetIdsByRepo = GetChangesetIdsByRepository(tree);

            foreach (KeyValuePair<RepositorySpec, List<long>> data in changesetIdsByRepo)
                resolveChangeset.ResolveChangesetsIfNeeded(data.Key, data.Value);

            // This must run after every ResolveChangesetsIfNeeded call and before Clear, since it
            // reads what those calls resolved.
            FillIncomingChangesComments(tree, resolveChangeset);

            resolveChangeset.Clear();
        }

        /// <summary>
        /// A change is left without a comment when it has no revision or when the resolver returns
        /// no info for its changeset.
        /// </summary>
        static void FillIncomingChangesComments(
            IncomingChangesTree tree, IResolveChangeset resolveChangeset)
        {
            foreach (IncomingChangeCategory category in tree.GetNodes())
            {
                foreach (IncomingChangeInfo incomingChange in category.GetChanges())
                {
                    RepositorySpec repSpec = incomingChange.GetMount().RepSpec;
                    RevisionInfo revision = incomingChange.GetRevision();

                    if (revision == null)
                        continue;

                    ChangesetInfo changesetInfo = resolveChangeset.GetChangesetInfo(
                        repSpec, revision.Changeset);

                    if (changesetInfo == null)
                        continue;

                    incomingChange.SetComment(changesetInfo.Comment);
                }
            }
        }

        /// <summary>
        /// Rewrites each message path relative to the workspace root, then sorts the list by that
        /// relative path.
        /// </summary>
        static void FormatErrorMessages(
            string wkPath, List<ErrorMessage> messages)
        {
            foreach (ErrorMessage message in messages)
            {
                message.UpdatePath(WorkspacePath.GetWorkspaceRelativePath(
                    wkPath, message.Path));
            }

            // Sorting follows the relative path. For example, "b/x.txt" and "A/y.txt" end up as
            // A/y.txt then b/x.txt, because case is ignored.
            messages.Sort(new ErrorMessageComparer());
        }

        /// <summary>
        /// Splits the conflicts into those already solved and the one being merged now. If the
        /// tracker has no current conflict yet, every output stays empty, with number 0 and a null
        /// current conflict.
        /// </summary>
        static void ClassifyFileConflicts(
            List<IncomingChangeInfo> fileConflicts,
            MergeSolvedFileConflicts solvedFileConflicts,
            out int currentFileConflictNum,
            out List<IncomingChangeInfo> solvedFileConflictList,
            out IncomingChangeInfo currentFileConflict)
        {
            currentFileConflictNum = 0;
            solvedFileConflictList = new List<IncomingChangeInfo>();
            currentFileConflict = null;

            MergeSolvedFileConflicts.CurrentConflict currentConflict;
            if (!solvedFileConflicts.TryGetCurrentConflict(out currentConflict))
                return;

            foreach (IncomingChangeInfo fileConflict in fileConflicts)
            {
                // A conflict is solved when the tracker knows its mount id and item id. For
                // example, with A solved and B current in [A, B, C], the solved list is [A], the
                // current conflict is B, and the number comes from the tracker.
                if (solvedFileConflicts.IsResolved(
                        fileConflict.GetMount().Id, fileConflict.GetRevision().ItemId))
                    solvedFileConflictList.Add(fileConflict);

                // Being solved and being current are checked separately, so one entry can count as
                // both.
                if (!IsCurrentConflict(fileConflict, currentConflict))
                    continue;

                currentFileConflict = fileConflict;
                currentFileConflictNum = currentConflict.Num;
            }
        }

        /// <summary>
        /// Groups the changeset of each revision by repository. Ids are not deduplicated, so two
        /// files from changeset 42 in one repository give [42, 42].
        /// </summary>
        static Dictionary<RepositorySpec, List<long>> GetChangesetIdsByRepository(
            IncomingChangesTree tree)
        {
            Dictionary<RepositorySpec, List<long>>
                result = new Dictionary<RepositorySpec, List<long>>();

            foreach (IncomingChangeCategory category in tree.GetNodes())
            {
                foreach (IncomingChangeInfo incomingChange in category.GetChanges())
                {
                    RepositorySpec repSpec = incomingChange.GetMount().RepSpec;
                    RevisionInfo revision = incomingChange.GetRevision();

                    if (revision == null)
                        continue;

                    List<long> changesetIds;
                    // The first change seen for a repository creates its list. Later ones append
                    // to that list, with RepositorySpec equality as the key.
                    if (!result.TryGetValue(repSpec, out changesetIds))
                    {
                        changesetIds = new List<long>();
                        result[repSpec] = changesetIds;
                    }

                    changesetIds.Add(revision.Changeset);
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds an OutOfDateItems from the user's selection by category. Conflicted entries,
        /// and any other category, are skipped here because they go to MergeItems as file
        /// conflicts.
        /// </summary>
        static List<OutOfDateItemsByMount> GetOutOfDateItemsByMount(
            List<IncomingChangeInfo> incomingChanges)
        {
            OutOfDateItems items = new OutOfDateItems();
            
            foreach (IncomingChangeInfo change in incomingChanges)
            {
                // Each category maps to its add call with the matching Difference type. Moved
                // items carry a DiffMoved, while changed, deleted and added items carry a
                // DiffChanged.
                if (change.CategoryType == IncomingChangeCategory.Type.Changed)
                {
                    items.AddChanged(change.GetMount(),
                        (DiffChanged)change.Difference);
                }
                else if (change.CategoryType == IncomingChangeCategory.Type.Moved)
                {
                    items.AddMoved(change.GetMount(),
                        (DiffMoved)change.Difference);
                }
                else if (change.CategoryType == IncomingChangeCategory.Type.Deleted)
                {
                    items.AddDeleted(change.GetMount(),
                        (DiffChanged)change.Difference);
                }
                else if (change.CategoryType == IncomingChangeCategory.Type.Added)
                {
                    items.AddAdded(change.GetMount(),
                        (DiffChanged)change.Difference);
                }
            }

            // With no items of these four categories, an empty list is returned and the sorter is
            // never used.
            if (items.HasOutOfDateItems())
                return items.GetOutOfDateItemsByMountList(PathHelper.GetPathSorter());

            return new List<OutOfDateItemsByMount>();
        }

        /// <summary>
        /// Keeps only the conflicted entries, in their original order. Progress uses this list for
        /// the count and the per-file number.
        /// </summary>
        static List<IncomingChangeInfo> GetFileConflicts(
            List<IncomingChangeInfo> incomingChanges)
        {
            List<IncomingChangeInfo> result = new List<IncomingChangeInfo>();

            foreach (IncomingChangeInfo change in incomingChanges)
            {
                if (change.CategoryType != IncomingChangeCategory.Type.Conflicted)
                    continue;

                result.Add(change);
            }

            return result;
        }

        /// <summary>
        /// Extracts the merge-level conflict object of each conflicted entry, in selection order,
        /// for the merge operations.
        /// </summary>
        static List<GluonFileConflict> GetGluonFileConflicts(
            List<IncomingChangeInfo> incomingChanges)
        {
            List<GluonFileConflict> result = new List<GluonFileConflict>();

            foreach (IncomingChangeInfo change in incomingChanges)
            {
                if (change.CategoryType != IncomingChangeCategory.Type.Conflicted)
                    continue;

                result.Add(change.Conflict);
            }

            return result;
        }

        /// <summary>
        /// Builds the per-file progress text from the conflict's number, the total and its
        /// workspace path.
        /// </summary>
        static string GetMergingFileProgressMessage(
            string wkPath,
            IncomingChangeInfo currentFileConflict,
            int currentFileConflictNum,
            int totalFileConflictsCount)
        {
            // With no current conflict, for example before the first one starts, the generic
            // processing text is shown.
            if (currentFileConflict == null)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.ProcessingMerge);
            }

            // The repository path is mapped to a workspace path with the platform's separator, so
            // the message shows a local file path.
            string filePath = WorkspacePath.GetWorkspacePathFromCmPath(
                wkPath, currentFileConflict.GetPath(), Path.DirectorySeparatorChar);

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergingFile,
                currentFileConflictNum,
                totalFileConflictsCount,
                filePath);
        }

        /// <summary>
        /// New workspace changes are checked first. Because of the OR, the branch comparison only
        /// runs when none were detected.
        /// </summary>
        static bool NeedToAutoRefreshView(
            INewChangesInWk newChangesInWk,
            BranchInfo currentWorkingBranch,
            BranchInfo newWorkingBranch)
        {
            if (AreThereNewPendingChangesInWk(newChangesInWk))
                return true;

            if (HasWorkingBranchChanged(currentWorkingBranch, newWorkingBranch))
                return true;

            return false;
        }

        /// <summary>
        /// A conflict is identified by its mount id plus item id. The item id alone is not enough,
        /// because it can repeat across mounts.
        /// </summary>
        static bool IsCurrentConflict(
            IncomingChangeInfo conflict,
            MergeSolvedFileConflicts.CurrentConflict currentConflict)
        {
            return conflict.GetMount().Id.Equals(currentConflict.MountId) &&
                conflict.GetRevision().ItemId == currentConflict.ItemId;
        }

        /// <summary>
        /// Returns true for an empty list, since the loop finds nothing that is not a conflict.
        /// </summary>
        static bool AreAllConflicts(List<IncomingChangeInfo> incomingChanges)
        {
            foreach (IncomingChangeInfo incomingChange in incomingChanges)
            {
                if (incomingChange.CategoryType !=
                    IncomingChangeCategory.Type.Conflicted)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Treats a missing detector as "no new changes", so AutoRefresh then depends only on a
        /// branch change.
        /// </summary>
        static bool AreThereNewPendingChangesInWk(
            INewChangesInWk newChangesInWk)
        {
            if (newChangesInWk == null)
                return false;

            return newChangesInWk.Detected();
        }

        /// <summary>
        /// Reports a change when the workspace moved to a different branch or when the branch's
        /// changeset differs. For example, the same branch going from changeset 10 to 12 counts as
        /// a change.
        /// </summary>
        static bool HasWorkingBranchChanged(
            BranchInfo currentIncomingChangesSource,
            BranchInfo newIncomingChangesSource)
        {
            // A null new branch never triggers a refresh, whatever the stored baseline is.
            if (newIncomingChangesSource == null)
                return false;

            if (currentIncomingChangesSource == null)
                // actually, this shouldn't happen, because currently
                // we won't auto-refresh if wk is on changeset
                return true;

            // Branch identity comes from BranchInfo.Equals. The changeset comparison below covers
            // the case where Equals still holds but the changeset moved.
            if (!currentIncomingChangesSource.Equals(newIncomingChangesSource))
                return true;

            if (currentIncomingChangesSource.Changeset !=
                newIncomingChangesSource.Changeset)
                return true;

            return false;
        }

        /// <summary>
        /// True while less than 60 seconds have passed since the last failed Refresh. For example,
        /// a failure 45 seconds ago gives 45 &lt; 60, so auto-refresh is still off, while 60
        /// seconds gives false.
        /// </summary>
        static bool IsAutoRefreshDisabledBecauseExceptionHappened(
            DateTime now, DateTime lastExceptionDateTime)
        {
            double differenceInSeconds =
                    (now - lastExceptionDateTime).TotalSeconds;

            // The timestamp starts at DateTime.MinValue, so the difference is huge until a refresh
            // fails and the first AutoRefresh is never blocked.
            return differenceInSeconds < MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION;
        }

        /// <summary>
        /// These fields are volatile because a work delegate writes them while after and progress
        /// delegates, or the public methods, read them.
        /// </summary>
        volatile BranchInfo mWorkingBranch;
        volatile UpdateProgress mUpdateProgress;
        volatile IncomingChangesTree mIncomingChangesTree;
        volatile int mTotalFileConflictsCount;

        /// <summary>
        /// Plain flags guarding against overlapping operations. Each is set in a public entry point
        /// and cleared in its after delegate.
        /// </summary>
        bool mIsRefreshing = false;
        bool mIsProcessingMerge = false;

        /// <summary>
        /// Created once and reused by every tree built in Refresh.
        /// </summary>
        readonly CheckedStateManager mCheckedStateManager = new CheckedStateManager();

        readonly WorkspaceInfo mWkInfo;
        readonly GluonGui.ViewHost mViewHost;
        readonly IIncomingChangesView mIncomingChangesView;
        readonly IGuiMessage mGuiMessage;
        readonly IProgressControls mProgressControls;
        readonly IUpdateProgress mUpdateProgressPanel;
        readonly IUpdateReport mUpdateReport;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly CheckIncomingChanges.IUpdateIncomingChanges mUpdateIncomingChanges;
        readonly IApplyWorkspaceLocalChanges mApplyWorkspaceLocalChanges;
        readonly IOutOfDateItemsOperations mOutOfDateItemsOperations;
        readonly IGetWorkingBranch mGetWorkingBranch;
        readonly IResolveUserName mResolveUserName;
        readonly IResolveChangeset mResolveChangeset;
        readonly Action<Exception> mDisplayExceptionFunc;
        readonly INewChangesInWk mNewChangesInWk;

        /// <summary>
        /// The number of seconds that auto-refresh stays off after a refresh fails.
        /// </summary>
        const int MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION = 60;

        DateTime mDateTimeLastExceptionRaisedDuringRefresh = DateTime.MinValue;

        /// <summary>
        /// Shared by all instances. Only AutoRefresh writes to it, to log a skipped refresh.
        /// </summary>
        static ILog mLog = LogManager.GetLogger("IncomingChangesViewLogic");

        /// <summary>
        /// Orders error messages by path, with culture-invariant comparison that ignores case.
        /// </summary>
        class ErrorMessageComparer : IComparer<ErrorMessage>
        {
            int IComparer<ErrorMessage>.Compare(ErrorMessage x, ErrorMessage y)
            {
                return String.Compare(x.Path, y.Path, StringComparison.InvariantCultureIgnoreCase);
            }
        }

        /// <summary>
        /// The two-phase local-change application used by Refresh: an in-memory pass for the
        /// calculation, a filter down to the changes the incoming update involves, and a real apply
        /// of that subset that reports ignored checkouts.
        /// </summary>
        public interface IApplyWorkspaceLocalChanges
        {
            ApplyWorkspaceLocalChanges.ResultForGluon ApplyForCalculation(
                WorkspaceInfo wkInfo);

            bool ApplyForProcessing(
                WorkspaceInfo wkInfo,
                List<ChangeInfo> changeInfos,
                out List<ItemError> ignoredErrors);

            List<ChangeInfo> FilterAppliedLocalChangesToKeep(
                List<ChangeInfo> changeInfos,
                InvolvedChangedItems involvedChangedItems);
        }

        /// <summary>
        /// The view surface this logic drives. Refresh pushes the full data, merge progress updates
        /// the conflicts label and the solved list, and the remaining members toggle messages and
        /// buttons.
        /// </summary>
        public interface IIncomingChangesView
        {
            void UpdateData(
                IncomingChangesTree tree,
                List<ErrorMessage> errorMessages,
                string processMergesButtonText,
                PendingConflictsLabelData conflictsLabelData,
                string changesToApplySummaryText);

            void UpdatePendingConflictsLabel(PendingConflictsLabelData data);

            void UpdateSolvedFileConflicts(
                List<IncomingChangeInfo> solvedConflicts,
                IncomingChangeInfo currentConflict);

            void ShowMessage(string message, bool isErrorMessage);

            void HideMessage();

            void DisableProcessMergesButton();

            void ShowCancelButton();

            void HideCancelButton();
        }

        /// <summary>
        /// Server-side work done in the work delegates: computing out-of-date items, pruning items
        /// whose checkout failed, and merging items or conflicts while reporting progress.
        /// </summary>
        public interface IOutOfDateItemsOperations
        {
            OutOfDateItems GetItems(
                WorkspaceInfo wkInfo,
                ConfigurationTreeNode localTree,
                TreeChangedNode changedTree,
                List<ErrorMessage> errorMessages,
                InvolvedChangedItems involvedChangedItems);

            void FilterItemsThatCannotBeCheckedout(
                WorkspaceInfo wkInfo,
                OutOfDateItems items,
                List<ItemError> ignoredCheckouts);

            List<OutOfDateItemsByMount> MergeItems(
                WorkspaceInfo wkInfo,
                List<OutOfDateItemsByMount> outOfDateItems,
                List<GluonFileConflict> fileConflicts,
                UpdateProgress updateProgress,
                MergeSolvedFileConflicts solvedFileConflicts,
                IToolLauncher toolLauncher);

            void MergeConflicts(
                WorkspaceInfo wkInfo,
                MergeContributorType contributorType,
                IToolLauncher toolLauncher,
                List<GluonFileConflict> fileConflicts,
                UpdateProgress updateProgress,
                MergeSolvedFileConflicts solvedFileConflicts);
        }

        /// <summary>
        /// Maps a revision owner's SEID to a display name on the given server. It is used for the
        /// last-edited-by field.
        /// </summary>
        public interface IResolveUserName
        {
            string GetUserNameFromSEID(string server, SEID seid);
        }

        /// <summary>
        /// Gives the branch the workspace is on now, which serves as the baseline that AutoRefresh
        /// compares against.
        /// </summary>
        public interface IGetWorkingBranch
        {
            BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo);
        }
    }
}
