/*
 * Drives a merge view by coordinating a merge controller, which calculates, resolves and applies
 * the merge, with the view that shows the result, the progress controls and the other workspace
 * views. Each long step runs its work in a background delegate through a thread waiter. An
 * after-operation delegate then updates the UI, and partial delegates stream the notifier log in
 * the meantime. Two flags, mbIsOperationRunning and mbIsProcessingMerge, make Refresh and
 * AutoRefresh return while another step is running. The usual path is: CalculateMerge builds and
 * shows a MergeChangesTree, ResolveDirectoryConflicts applies directory resolutions, and
 * ProcessMerges applies the merge. For merge-to, ProcessMerges instead solves conflicts, asks for
 * a comment and may chain into further needed merges. Incoming-changes views also auto refresh,
 * and a failed calculation pauses that for sixty seconds.
 */
using System;
using System.Collections.Generic;

using Codice;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Commands;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;
using PlasticGui;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.BranchExplorer;

using Codice.LogWrapper;

using static Codice.Client.Common.GuiMessage;


namespace PlasticGui.WorkspaceWindow.Merge
{
    /// <summary>
    /// Implements IGetConflictResolution so that every MergeChangesTree built here (it passes this)
    /// can ask it for the resolution text of a directory conflict.
    /// </summary>
    public class MergeViewLogic : MergeChangesTree.IGetConflictResolution
    {
        /// <summary>
        /// Looks up the workspace's working branch. It is only called for incoming merges, during
        /// Refresh and AutoRefresh.
        /// </summary>
        public interface IGetWorkingBranch
        {
            BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo);
        }

        /// <summary>
        /// Holds the merge state and does the actual work. After each background step, this class
        /// reads MergeSource, MergeResult, ExplainMergeData and SolvedFileConflicts from it to
        /// rebuild the tree and the view.
        /// </summary>
        public interface IMergeController
        {
            MergeSource MergeSource { get; }
            MergeResult MergeResult { get; }
            ExplainMergeData ExplainMergeData { get; }
            MergeSolvedFileConflicts SolvedFileConflicts { get; }
            Dictionary<DirectoryConflict, DirectoryConflictResolveActions>
                ConflictsResolution { get; }

            int GetPendingDirectoryConflicts();
            bool IsMergeTo();
            bool IsPendingChangesInWorkspaceCheckNeeded();
            /// <summary>
            /// The errors list is filled during processing and later handed to the apply-shelve
            /// report, but only for shelveset merges.
            /// </summary>
            void ProcessMerges(
                List<string> selectedPaths,
                MergeContributorType contributorType,
                IToolLauncher toolLauncher,
                List<ItemError> errors);
            bool HasPendingChangesInWorkspace();
            /// <summary>
            /// Every call from this class passes true for bIsStartingMerge; only the auto-refresh
            /// flag and the precomputed result vary.
            /// </summary>
            void CalculateMerge(
                bool bIsStartingMerge,
                bool bIsCalculatingFromAutoRefresh,
                CalculatedMergeResult calculatedMergeResult,
                IIncomingChangesUpdater incomingChangesUpdater,
                IShelvedChangesUpdater shelvedChangesUpdater);

            /// <summary>
            /// The result tells whether every merge-to file conflict is now solved; ProcessMergeTo
            /// uses false to keep the merge open and show a pending-conflicts notification.
            /// </summary>
            bool SolveMergeToFileConflicts(
                List<string> selectedPaths,
                MergeContributorType contributorType,
                IToolLauncher toolLauncher);
            void SetMergeDialogParameters(MergeDialogParameters mergeParameters);
            bool HasMergeFinished();
            bool HasMergeToFinished();
            ClientMergeToResult ApplyMergeTo(string mergeComment);

            string GetTextForStatus();
            bool CanMerge();
            UpdateProgress GetProgress();
            MountPointWithPath GetRootMountPoint();
            int GetSolvedDirectoryConflicts();
            void DeleteMergeToFileConflictsLocalData();
            void ResolveDirectoryConflict(DirectoryConflictResolutionData data);
            MergeSource CalculateMergeSource(bool bIsStartingMerge);

            bool IsShelvesetMerge();
            bool IsAutomaticShelvesetMerge();
            void FilterShelvesetToApply(List<string> checkedPaths);
            void UpdateMergeObjectInfoAndCleanStateIfNeeded(ObjectInfo objectInfo);
        }

        public EnumMergeType MergeType
        {
            get { return mMergeType; }
        }

        /// <summary>
        /// True only while the background part of a regular ProcessMerges is running (the merge-to
        /// path does not set it); it also makes IsOperationRunning true.
        /// </summary>
        public bool IsProcessingMerge
        {
            get { return mbIsProcessingMerge; }
        }

        public PlasticGui.Help.GuiHelp GuiHelp
        {
            get { return mGuiHelp; }
        }

        /// <summary>
        /// Used in every tree build to resolve changeset comments.
        /// </summary>
        readonly IResolveChangeset mResolveChangeset = new ResolveChangeset();

        /// <summary>
        /// Stores the collaborators and creates the help object. For non-incoming merges it also
        /// records a feature-use event named after the merge type.
        /// </summary>
        public MergeViewLogic(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            EnumMergeType mergeType,
            bool isIncomingMerge,
            IMergeController mergeController,
            IGetWorkingBranch getWorkingBranch,
            PlasticNotifier plasticNotifier,
            ShowIncomingChangesFrom from,
            MergeViewCheckedStateManager checkedStateManager,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IMergeViewLauncher mergeViewLauncher,
            IMergeView mergeView,
            INewChangesInWk newChangesInWk,
            IProgressControls progressControls,
            PlasticGui.Help.ShowHelp.IHelpPanel helpPanel,
            IApplyShelveReport applyShelveReport)
        {
            mWkInfo = wkInfo;
            mMergeType = mergeType;
            mbIsIncomingMerge = isIncomingMerge;
            mMergeController = mergeController;
            mGetWorkingBranch = getWorkingBranch;
            mPlasticNotifier = plasticNotifier;
            mShowIncomingChangesFrom = from;
            mCheckedStateManager = checkedStateManager;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mMergeViewLauncher = mergeViewLauncher;
            mMergeView = mergeView;
            mNewChangesInWk = newChangesInWk;
            mProgressControls = progressControls;
            mHelpPanel = helpPanel;
            mApplyShelveReport = applyShelveReport;

            mGuiHelp = PlasticGui.Help.GuiHelp.ForPlastic();

            // Incoming merge views are not tracked as a feature use.
            if (mbIsIncomingMerge)
                return;

            TrackFeatureUseEvent.For(repSpec,
                GetFeatureUseEvent(mergeType));
        }

        /// <summary>
        /// Refreshes an incoming-changes view in the background. It returns at once for
        /// non-incoming views, while another operation is running, or within sixty seconds of a
        /// failed calculation. The view is recalculated only when the merge source changed or new
        /// workspace changes were detected.
        /// </summary>
        public void AutoRefresh()
        {
            if (!mbIsIncomingMerge)
                return;

            if (IsOperationRunning())
                return;

            // Example: a calculation failed at 10:00:00; an auto refresh at 10:00:45 sees 45 < 60
            // and returns, while one at 10:01:00 sees 60, which is not < 60, and proceeds. The
            // initial DateTime.MinValue makes the gap huge, so auto refresh starts enabled.
            if (IsAutoRefreshDisabledBecauseExceptionHappened(
                    DateTime.Now, mDateTimeLastExceptionRaisedDuringRefresh))
            {
                mLog.WarnFormat(
                    "AutoRefresh returning because an exception happened in the last {0} seconds",
                    MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION);
                return;
            }

            // Set before the background work starts so that overlapping Refresh or AutoRefresh
            // calls return through IsOperationRunning.
            mbIsOperationRunning = true;

            bool workspaceChangesetDeleted = false;
            int solvedDirConflictsCount = 0;

            BranchInfo workingBranch = null;
            MergeSource newMergeSource = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                workingBranch = mGetWorkingBranch.GetWorkingBranch(mWkInfo);

                // Called before the null check below, so the controller sees the working branch
                // even when it is null.
                mMergeController.UpdateMergeObjectInfoAndCleanStateIfNeeded(workingBranch);

                // Without a working branch, workspaceChangesetDeleted stays false and
                // newMergeSource stays null. The after-step still updates the title, but then
                // finds no source change.
                if (workingBranch == null)
                    return;

                workspaceChangesetDeleted = Plastic.API.IsWorkingChangesetDeleted(mWkInfo);

                solvedDirConflictsCount = mMergeController.GetSolvedDirectoryConflicts();

                // The new source is only needed when the after-step can reach the recalculation
                // check, which it cannot when there are solved directory conflicts or a deleted
                // working changeset.
                if (solvedDirConflictsCount == 0 && !workspaceChangesetDeleted)
                    newMergeSource = mMergeController.CalculateMergeSource(true);
            },
            /*afterOperationDelegate*/ delegate
            {
                // Cleared first so that a failure below does not block every later refresh.
                mbIsOperationRunning = false;

                if (waiter.Exception != null)
                {
                    DisplayException(waiter.Exception, mMergeView);
                    return;
                }

                mMergeView.UpdateTitle(MergeViewTitle.GetIncomingMergeTitle(workingBranch));

                if (workspaceChangesetDeleted)
                {
                    mMergeView.DisableProcessMergesButton();

                    ShowMergeNotificationMessage(
                        mMergeView, PlasticLocalization.GetString(
                            PlasticLocalization.Name.OutOfDateIncomingChangesView));
                    return;
                }

                // AutoRefresh never asks about solved directory conflicts: it leaves such a view
                // as it is, whereas Refresh asks the user to confirm.
                if (solvedDirConflictsCount > 0)
                    return;

                // A null newMergeSource counts as unchanged, so the decision then rests on the
                // new-changes detector.
                if (!NeedsToAutoRefreshView(
                        mbIsIncomingMerge, mNewChangesInWk,
                        mMergeController.MergeSource, newMergeSource))
                    return;

                // Recalculates with the auto-refresh flag set; that method sets
                // mbIsOperationRunning again for its own run.
                CalculateMergeFromAutoRefresh();
            });
        }

        /// <summary>
        /// Refresh requested by the user, for any merge view. When directory conflicts have already
        /// been solved it first asks the user to confirm the recalculation. Only incoming views
        /// reload the working branch and title before recalculating.
        /// </summary>
        public void Refresh()
        {
            if (IsOperationRunning())
                return;

            int solvedDirConflictsCount = mMergeController.GetSolvedDirectoryConflicts();

            if (solvedDirConflictsCount > 0)
            {
                if (!UserWantsToRecalculateWithSolvedDirConflicts(solvedDirConflictsCount))
                    return;
            }

            // Set only after the confirmation question, so that declining leaves the flag clear.
            mbIsOperationRunning = true;

            bool workspaceChangesetDeleted = false;
            BranchInfo workingBranch = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                workspaceChangesetDeleted = Plastic.API.IsWorkingChangesetDeleted(mWkInfo);

                // Non-incoming views only need the deleted-changeset check.
                if (!mbIsIncomingMerge)
                    return;

                workingBranch = mGetWorkingBranch.GetWorkingBranch(mWkInfo);

                mMergeController.UpdateMergeObjectInfoAndCleanStateIfNeeded(workingBranch);
            },
            /*afterOperationDelegate*/ delegate
            {
                mbIsOperationRunning = false;

                if (waiter.Exception != null)
                {
                    DisplayException(waiter.Exception, mMergeView);
                    return;
                }

                if (mbIsIncomingMerge)
                    mMergeView.UpdateTitle(MergeViewTitle.GetIncomingMergeTitle(workingBranch));

                // A deleted working changeset stops the refresh and disables processing instead of
                // recalculating.
                if (workspaceChangesetDeleted)
                {
                    mMergeView.DisableProcessMergesButton();

                    ShowMergeNotificationMessage(
                        mMergeView, PlasticLocalization.GetString(
                            PlasticLocalization.Name.OutOfDateIncomingChangesView));
                    return;
                }

                // Recalculates without the auto-refresh flag or a precomputed result.
                CalculateMergeFromRefresh();
            });
        }

        /// <summary>
        /// Applies the given directory conflict resolutions in the background, then rebuilds the
        /// tree so that each conflict shows its new resolution text. The resolve controls are
        /// re-enabled and the progress hidden whatever the outcome.
        /// </summary>
        public void ResolveDirectoryConflicts(
            List<DirectoryConflictResolutionData> conflictResolutions)
        {
            // Clears any earlier warning, such as the pending directory conflicts warning from
            // ProcessMerges.
            mProgressControls.ShowWarning(string.Empty);
            mMergeView.DisableResolveDirectoryConflictsControls();
            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ApplyingConflicts));

            mbIsOperationRunning = true;

            MergeChangesTree mergeChangesTree = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // If a resolution cannot be applied, this throws and the tree is not rebuilt;
                // mergeChangesTree stays null and the after-step only shows the error.
                DoResolveDirectoryConflicts(conflictResolutions, mMergeController);

                mergeChangesTree = BuildMergeChangesTree(
                    mCheckedStateManager,
                    mbIsIncomingMerge,
                    MergeTypeClassifier.IsCherrypickMerge(mMergeType),
                    mMergeController.MergeSource.repInfo.Id,
                    mMergeController.MergeResult.ResultConflicts,
                    mMergeController.GetRootMountPoint(),
                    this,
                    mResolveChangeset);
            },
            /*afterOperationDelegate*/ delegate
            {
                mbIsOperationRunning = false;

                bool hasMergeFinished = false;

                // The finally also runs on the early return for an exception, so the controls
                // never stay disabled.
                try
                {
                    if (waiter.Exception != null)
                    {
                        DisplayException(waiter.Exception, mMergeView);
                        return;
                    }

                    hasMergeFinished = mMergeController.HasMergeFinished();

                    mMergeView.UpdateData(mergeChangesTree,
                        mMergeController.ExplainMergeData,
                        mMergeController.SolvedFileConflicts,
                        mbIsIncomingMerge,
                        mMergeController.IsMergeTo(),
                        hasMergeFinished);

                    ShowHelp(hasMergeFinished);
                }
                finally
                {
                    mMergeView.EnableResolveDirectoryConflictsControls();
                    mProgressControls.HideProgress();
                }

                // Placed outside the try so the finished-merge notice appears after the controls
                // are restored; the return on exception exits before reaching it.
                if (hasMergeFinished)
                {
                    ShowMergeNotificationMessage(
                        mMergeView, mMergeController.GetTextForStatus());
                }
            },
            /*afterPartialOperationDelegate*/ delegate
            {
                // While resolving, shows the notifier log and refreshes the solved directory
                // conflicts count.
                mProgressControls.ShowProgress(
                    mPlasticNotifier.Log);

                mMergeView.UpdateSolvedDirectoryConflicts();
            });
        }

        /// <summary>
        /// Entry point for applying the merge. Processing is gated by CanMerge, by the shelveset
        /// checked-path filter and by the absence of pending directory conflicts. A merge-to then
        /// goes through ProcessMergeTo; any other merge is processed in the background, after which
        /// the view is refreshed and closed or switched once the merge has finished.
        /// </summary>
        public void ProcessMerges(
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IGuiMessage guiMessage,
            List<string> selectedPaths,
            List<string> checkedPaths,
            MergeContributorType contributorType,
            IToolLauncher toolLauncher,
            bool isFilteringEnabled,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdateProgress endOperationDelegate,
            Action successOperationDelegate)
        {
            if (!mMergeController.CanMerge())
                return;

            MergeTreeResult unfilteredMergeTreeResult;

            // For shelveset merges this may narrow the merge result to the checked paths;
            // unfilteredMergeTreeResult then holds a clone of the unnarrowed result.
            if (!CheckAndFilterCheckedPaths(
                    mMergeController, mProgressControls, checkedPaths,
                    out unfilteredMergeTreeResult))
                return;

            // Pending directory conflicts stop processing and show a warning built by
            // CheckPendingDirectoryConflicts.
            if (!CheckPendingDirectoryConflicts(
                    mMergeController, mProgressControls, mbIsIncomingMerge))
            {
                // If the merge view was refreshed after checking paths,
                // the merge result associated to the plastic:shelves
                // attribute will be undefined, because it was merged but
                // not applied to WK. Thus, to leave the user in the right
                // spot, using the unfiltered tree we restore it.
                if (unfilteredMergeTreeResult != null)
                    mMergeController.MergeResult.ResultConflicts = unfilteredMergeTreeResult;

                return;
            }

            // The merge-to path manages its own progress and cancel button; it skips
            // beforeStartingOperationDelegate and does not set mbIsProcessingMerge.
            if (mMergeController.IsMergeTo())
            {
                ProcessMergeTo(
                    mMergeController,
                    mPlasticNotifier,
                    mMergeView,
                    workspaceWindow,
                    switcher,
                    mMergeViewLauncher,
                    mProgressControls,
                    guiMessage,
                    selectedPaths,
                    contributorType,
                    toolLauncher);
                return;
            }

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ProcessingMerge));

            mMergeView.ShowCancelButton();

            workspaceWindow.ShowProgress();

            // Blocks Refresh and AutoRefresh until the after-step clears it.
            mbIsProcessingMerge = true;

            MergeChangesTree mergeChangesTree = null;
            // Collects per-item errors from processing so they can be shown in the apply-shelve
            // report.
            List<ItemError> applyShelveErrors = new List<ItemError>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // The tree is rebuilt in the finally so the view reflects whatever was merged even
                // when processing throws; the exception still reaches waiter.Exception.
                try
                {
                    mMergeController.ProcessMerges(
                        selectedPaths, contributorType, toolLauncher, applyShelveErrors);
                }
                finally
                {
                    mergeChangesTree = BuildMergeChangesTree(
                        mCheckedStateManager,
                        mbIsIncomingMerge,
                        MergeTypeClassifier.IsCherrypickMerge(
                            mMergeType),
                        mMergeController.MergeSource.repInfo.Id,
                        mMergeController.MergeResult.ResultConflicts,
                        mMergeController.GetRootMountPoint(),
                        this,
                        mResolveChangeset);
                }
            },
            /*afterOperationDelegate*/ delegate
            {
                mbIsProcessingMerge = false;

                bool hasMergeFinished = false;

                try
                {
                    // Hands the final progress to the caller before the view is updated.
                    if (endOperationDelegate != null)
                        endOperationDelegate(mMergeController.GetProgress());

                    hasMergeFinished = mMergeController.HasMergeFinished();

                    mMergeView.UpdateData(mergeChangesTree,
                        mMergeController.ExplainMergeData,
                        mMergeController.SolvedFileConflicts,
                        mbIsIncomingMerge,
                        mMergeController.IsMergeTo(),
                        hasMergeFinished);

                    ShowHelp(hasMergeFinished);

                    if (mPendingChangesUpdater != null)
                        mPendingChangesUpdater.Update(DateTime.Now);

                    RefreshRelatedViewsAfterMerge(workspaceWindow);

                    // The report is shown only when there are errors, a report object exists and
                    // the merge is a shelveset merge.
                    if (applyShelveErrors.Count > 0 &&
                        mApplyShelveReport != null &&
                        mMergeController.IsShelvesetMerge())
                    {
                        mApplyShelveReport.Show(mWkInfo, applyShelveErrors);
                    }

                    // The exception is checked only after the view, the pending changes and the
                    // related views have been updated, so the partial result is shown before the
                    // error. Returning here runs the finally and skips the closing steps below.
                    if (waiter.Exception != null)
                    {
                        DisplayException(waiter.Exception, mMergeView);
                        return;
                    }
                }
                finally
                {
                    // Resets the flag that Cancel set, so it does not carry into the next
                    // operation.
                    mPlasticNotifier.Cancel = false;

                    mMergeView.HideCancelButton();
                    mProgressControls.HideProgress();
                    workspaceWindow.EndProgress();
                }

                // An unfinished merge keeps the merge view open with its updated data.
                if (!hasMergeFinished)
                    return;

                if (successOperationDelegate != null)
                    successOperationDelegate();

                // The incoming-changes and shelved-changes indicators are updated only after a
                // finished merge.
                if (mIncomingChangesUpdater != null)
                    mIncomingChangesUpdater.Update(DateTime.Now);
                if (mShelvedChangesUpdater != null)
                    mShelvedChangesUpdater.Update(DateTime.Now);

                // Incoming views close. Other views switch to pending changes when the
                // configuration asks for it, for automatic shelveset merges, or for shelveset
                // merges applied without filtering; otherwise the status is shown in the merge
                // view. Example: a manual shelveset merge with filtering enabled and the setting
                // off ends with the notification.
                if (mbIsIncomingMerge)
                {
                    switcher.CloseMergeView();
                }
                else if (PlasticGuiConfig.Get().Configuration.CloseMergeAndOpenPendingChanges
                    || mMergeController.IsAutomaticShelvesetMerge()
                    || (mMergeController.IsShelvesetMerge()
                        && !isFilteringEnabled))
                {
                    switcher.ShowPendingChanges();
                    switcher.DisableMergeView();
                }
                else
                {
                    ShowMergeNotificationMessage(
                        mMergeView,
                        mMergeController.GetTextForStatus());
                }
            },
            /*afterPartialOperationDelegate*/ delegate
            {
                // Progress is refreshed on every partial update; while a cancel is pending, the
                // canceling text replaces the log and the solved file conflicts are not refreshed.
                workspaceWindow.RefreshProgress(
                    CalculateMergeProgressData.FromProgress(
                        mMergeController.GetProgress()));

                if (mPlasticNotifier.Cancel)
                {
                    mProgressControls.ShowProgress(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.CancelingMerge));
                    return;
                }

                mProgressControls.ShowProgress(
                    mPlasticNotifier.Log);

                mMergeView.UpdateSolvedFileConflicts(
                    mMergeController.SolvedFileConflicts);
            });
        }

        public string GetConflictResolution(DirectoryConflict conflict)
        {
            // Turns a directory conflict into display text using the resolutions the controller
            // has recorded so far.
            return GetDirectoryConflictResolutionString.Get(
                conflict,
                mMergeController.ConflictsResolution);
        }

        public Dictionary<DirectoryConflict, DirectoryConflictResolveActions> GetConflictsResolution()
        {
            // Exposes the controller's map of directory conflicts to their chosen resolve actions.
            return mMergeController.ConflictsResolution;
        }

        public void ShowHelp()
        {
            // Help requested from the help button, so bFromHelpButton is true here, unlike the
            // automatic help shown after operations.
            DoShowHelp(
                mMergeController.HasMergeFinished(),
                true);
        }

        public void Cancel()
        {
            // Only raises the notifier's cancel flag; the partial delegates then show the
            // canceling text, and the after-steps reset the flag.
            mPlasticNotifier.Cancel = true;
        }

        /// <summary>
        /// Only merge-to merges keep local data for file conflicts, and that data is deleted here.
        /// </summary>
        public void Dispose()
        {
            if (!mMergeController.IsMergeTo())
                return;

            mMergeController.DeleteMergeToFileConflictsLocalData();
        }

        /// <summary>
        /// Recalculation after a manual refresh: no auto-refresh flag and no precomputed result.
        /// </summary>
        public void CalculateMergeFromRefresh()
        {
            CalculateMerge(false, null);
        }

        void CalculateMergeFromAutoRefresh()
        {
            CalculateMerge(true, null);
        }

        /// <summary>
        /// Recalculates using a result that has already been computed, without the auto-refresh
        /// flag.
        /// </summary>
        public void CalculateMergeFromMergeResult(
            CalculatedMergeResult calculatedMergeResult)
        {
            CalculateMerge(false, calculatedMergeResult);
        }

        /// <summary>
        /// Calculates the merge in the background and shows it. The calculation is refused when the
        /// workspace has pending changes and the client configuration does not allow merging with
        /// them. Any failure is timestamped so that AutoRefresh pauses. After a successful
        /// calculation, a status message is shown when the merge cannot proceed, has finished, or
        /// is an incoming merge with nothing to merge.
        /// </summary>
        void CalculateMerge(
            bool bIsLaunchedFromAutoRefresh,
            CalculatedMergeResult calculatedMergeResult)
        {
            bool bAllowMerge = true;
            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CalculatingMerge));
            mbIsOperationRunning = true;
            MergeChangesTree mergeChangesTree = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // All three conditions must hold to refuse: merging with pending changes is
                // disabled, the controller needs the check, and changes exist. Refusing skips the
                // calculation and the tree build.
                if (!ClientConfig.Get().MergeWithPendingChanges() &&
                    mMergeController.IsPendingChangesInWorkspaceCheckNeeded() &&
                    mMergeController.HasPendingChangesInWorkspace())
                {
                    bAllowMerge = false;
                    return;
                }

                mMergeController.CalculateMerge(
                    true, bIsLaunchedFromAutoRefresh, calculatedMergeResult,
                    mIncomingChangesUpdater, mShelvedChangesUpdater);

                mergeChangesTree = BuildMergeChangesTree(
                    mCheckedStateManager,
                    mbIsIncomingMerge,
                    MergeTypeClassifier.IsCherrypickMerge(
                        mMergeType),
                    mMergeController.MergeSource.repInfo.Id,
                    mMergeController.MergeResult == null ?
                        null : mMergeController.MergeResult.ResultConflicts,
                    mMergeController.GetRootMountPoint(),
                    this,
                    mResolveChangeset);

                // The value returned by Detected is ignored here; NeedsToAutoRefreshView uses the
                // same call to decide whether to recalculate.
                if (mNewChangesInWk != null)
                    mNewChangesInWk.Detected();
            },
            /*afterOperationDelegate*/ delegate
            {
                mbIsOperationRunning = false;

                bool hasMergeFinished = false;

                try
                {
                    if (waiter.Exception != null)
                    {
                        // Any calculation failure, whether from a refresh, an auto refresh or a
                        // precomputed result, starts the sixty-second auto-refresh pause.
                        mDateTimeLastExceptionRaisedDuringRefresh = DateTime.Now;
                        DisplayCalculateMergeException(waiter.Exception, mMergeView);
                        return;
                    }

                    // Reached when the pending-changes check refused the calculation; the view
                    // keeps its previous data.
                    if (!bAllowMerge)
                    {
                        ShowMergeWithPendingChangesMessage(mMergeView);
                        return;
                    }

                    hasMergeFinished = mMergeController.HasMergeFinished();

                    mMergeView.UpdateData(mergeChangesTree,
                        mMergeController.ExplainMergeData,
                        mMergeController.SolvedFileConflicts,
                        mbIsIncomingMerge,
                        mMergeController.IsMergeTo(),
                        hasMergeFinished);

                    ShowHelp(hasMergeFinished);
                }
                finally
                {
                    mProgressControls.HideProgress();
                }

                // Checked in order: a merge that cannot proceed disables processing; a finished
                // merge shows its status; an incoming view with nothing left to merge shows its
                // status; any other unfinished merge shows nothing more.
                if (!mMergeController.CanMerge())
                {
                    mMergeView.DisableProcessMergesButton();

                    ShowMergeNotificationMessage(
                        mMergeView, mMergeController.GetTextForStatus());
                    return;
                }

                if (hasMergeFinished)
                {
                    ShowMergeNotificationMessage(
                        mMergeView, mMergeController.GetTextForStatus());
                    return;
                }

                if (!mbIsIncomingMerge)
                    return;

                if (!MergeChangesTreeParser.HasItemsToMerge(mergeChangesTree))
                {
                    ShowMergeNotificationMessage(
                        mMergeView, mMergeController.GetTextForStatus());
                }
            },
            /*afterPartialOperationDelegate*/ delegate
            {
                mProgressControls.ShowProgress(
                    mPlasticNotifier.Log);
            });
        }

        /// <summary>
        /// Merge-to path of ProcessMerges. It solves the file conflicts for the selected paths in
        /// the background and rebuilds the tree. Once all conflicts are solved and nothing was
        /// selected, it asks for a comment and applies the merge-to on the repository.
        /// </summary>
        void ProcessMergeTo(
            IMergeController mergeController,
            PlasticNotifier plasticNotifier,
            IMergeView mergeView,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            List<string> selectedPaths,
            MergeContributorType contributorType,
            IToolLauncher toolLauncher)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ProcessingMerge));

            mergeView.ShowCancelButton();

            MergeChangesTree mergeChangesTree = null;
            // Stays false if solving throws, although the exception branch returns before it is
            // read.
            bool allConflictsResolved = false;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                allConflictsResolved = mergeController.SolveMergeToFileConflicts(
                    selectedPaths,
                    contributorType,
                    toolLauncher);

                mergeChangesTree = BuildMergeChangesTree(
                    mCheckedStateManager,
                    mbIsIncomingMerge,
                    MergeTypeClassifier.IsCherrypickMerge(
                        mMergeType),
                    mMergeController.MergeSource.repInfo.Id,
                    mergeController.MergeResult.ResultConflicts,
                    mergeController.GetRootMountPoint(),
                    this,
                    mResolveChangeset);
            },
            /*afterOperationDelegate*/ delegate
            {
                // The cancel flag, cancel button and progress are reset before the exception
                // check, so the UI is restored in every case.
                plasticNotifier.Cancel = false;

                mergeView.HideCancelButton();
                progressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    DisplayException(waiter.Exception, mMergeView);
                    return;
                }

                // A non-empty selection only solves those conflicts and refreshes the view; it
                // never goes on to apply. Example: two selected paths update the view and stop,
                // while no selection with every conflict solved goes on to the comment prompt.
                if (selectedPaths.Count != 0)
                {
                    bool hasMergeFinished = mergeController.HasMergeToFinished();

                    mergeView.UpdateData(mergeChangesTree,
                        mMergeController.ExplainMergeData,
                        mMergeController.SolvedFileConflicts,
                        mbIsIncomingMerge,
                        true,
                        hasMergeFinished);

                    ShowHelp(hasMergeFinished);
                    return;
                }

                // With no selection but conflicts left, the view is shown as unfinished and a
                // notification points to the pending file conflicts.
                if (!allConflictsResolved)
                {
                    mergeView.UpdateData(mergeChangesTree,
                        mMergeController.ExplainMergeData,
                        mMergeController.SolvedFileConflicts,
                        mbIsIncomingMerge,
                        true,
                        false);

                    ShowHelp(false);

                    progressControls.ShowNotification(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.MergeToPendingFileConflicts));
                    return;
                }

                mergeView.UpdateData(mergeChangesTree,
                    mMergeController.ExplainMergeData,
                    mMergeController.SolvedFileConflicts,
                    mbIsIncomingMerge,
                    true,
                    true);

                ShowHelp(true);

                mergeView.UpdateSolvedFileConflicts(
                    mMergeController.SolvedFileConflicts);

                bool userCanceled;
                // Cancelling the comment dialog leaves the solved conflicts in place and the merge
                // unapplied.
                string comment = mergeView.GetComments(out userCanceled);

                if (userCanceled)
                    return;

                ApplyMergeTo(
                    mergeController,
                    mergeView,
                    workspaceWindow,
                    switcher,
                    mergeViewLauncher,
                    progressControls,
                    guiMessage,
                    comment);
            },
            /*afterPartialOperationDelegate*/ delegate
            {
                if (plasticNotifier.Cancel)
                {
                    progressControls.ShowProgress(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.CancelingMerge));
                    return;
                }

                progressControls.ShowProgress(
                    plasticNotifier.Log);

                mergeView.UpdateSolvedFileConflicts(
                    mMergeController.SolvedFileConflicts);
            });
        }

        /// <summary>
        /// Applies the merge-to with the comment in the background, then refreshes the
        /// branch-related views. If the result needs no further merges, it closes the merge view
        /// and shows the branch explorer; otherwise it hands over to ProcessNeededMerges.
        /// </summary>
        static void ApplyMergeTo(
            IMergeController mergeController,
            IMergeView mergeView,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string comment)
        {
            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ProcessingMerge));

            ClientMergeToResult result = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                result = mergeController.ApplyMergeTo(comment);
            },
            /*afterOperationDelegate*/ delegate
            {
                progressControls.HideProgress();

                if (waiter.Exception != null)
                {
                    DisplayException(waiter.Exception, mergeView);
                    return;
                }

                // These views are refreshed only when applying succeeded.
                workspaceWindow.RefreshView(ViewType.BranchesView);
                workspaceWindow.RefreshView(ViewType.BranchExplorerView);
                workspaceWindow.RefreshView(ViewType.MergeRequestsView);

                if (!ClientMergeToResultChecker.HasNeededMerges(result))
                {
                    switcher.DisableMergeView();
                    switcher.ShowBranchExplorerView();
                    return;
                }

                ProcessNeededMerges(result, switcher, mergeViewLauncher, guiMessage);
            });
        }

        /// <summary>
        /// Applies the resolutions one by one, putting each failing one back at the end of the
        /// queue, since it may succeed once others are applied. previousQueueCount counts failures
        /// since the last success. When it reaches the queue length, every remaining item has
        /// failed in a row and the method throws. Example: queue [A,B,C]. A fails (1 &lt; 3), B
        /// succeeds (count resets to 0), C fails (1 &lt; 2), then A fails (2 is not &lt; 2), so it
        /// throws with 2 left. Resolutions applied before the throw stay applied.
        /// </summary>
        static void DoResolveDirectoryConflicts(
            List<DirectoryConflictResolutionData> conflictResolutions,
            IMergeController mergeController)
        {
            Queue<DirectoryConflictResolutionData> originalQueue =
                new Queue<DirectoryConflictResolutionData>(conflictResolutions);

            int previousQueueCount = 0;
            while (originalQueue.Count > 0)
            {
                DirectoryConflictResolutionData data = originalQueue.Dequeue();
                try
                {
                    mergeController.ResolveDirectoryConflict(data);
                    previousQueueCount = 0;
                }
                catch (CmConflictCannotBeResolvedException)
                {
                    previousQueueCount++;
                    originalQueue.Enqueue(data);

                    // Break the cycle if it didn't solve anything in the last run
                    if (previousQueueCount < originalQueue.Count)
                        continue;

                    // When one item remains and fails, the original exception is rethrown rather
                    // than the summary one.
                    if (originalQueue.Count == 1)
                        throw;

                    throw new CmClientException(
                        "DIR_CONFLICTS_CANNOT_BE_APPLIED", originalQueue.Count);
                }
            }
        }

        /// <summary>
        /// Returns false only for a shelveset merge whose checked-path list is empty, after showing
        /// a warning. A null list, a non-shelveset merge or a null merge result means no filtering.
        /// The out value is non-null only when filtering happened.
        /// </summary>
        static bool CheckAndFilterCheckedPaths(
            IMergeController mergeController,
            IProgressControls progressControls,
            List<string> checkedPaths,
            out MergeTreeResult mUnfilteredTreeResult)
        {
            mUnfilteredTreeResult = null;

            if (!mergeController.IsShelvesetMerge())
                return true;

            if (checkedPaths == null)
                return true;

            if (checkedPaths.Count == 0)
            {
                progressControls.ShowWarning(PlasticLocalization.GetString(
                    PlasticLocalization.Name.NothingCheckedForMerge));
                return false;
            }

            MergeTreeResult result = mergeController.MergeResult.ResultConflicts;
            if (result == null)
                return true;

            // The clone is taken before filtering so that ProcessMerges can put the unfiltered
            // result back if processing stops at the directory conflict check.
            mUnfilteredTreeResult = (MergeTreeResult)result.Clone();
            mergeController.FilterShelvesetToApply(checkedPaths);
            return true;
        }

        /// <summary>
        /// Returns true only when no directory conflict is pending. Otherwise it shows a warning
        /// whose text depends on the count, whether file conflicts also exist and whether the view
        /// is incoming.
        /// </summary>
        static bool CheckPendingDirectoryConflicts(
            IMergeController mergeController,
            IProgressControls progressControls,
            bool isIncomingMerge)
        {
            int pendingConflicts = mergeController.GetPendingDirectoryConflicts();
            if (pendingConflicts == 0)
                return true;

            progressControls.ShowWarning(
                MergeViewTexts.GetPendingDirectoryConflictsWarning(
                    MergeTreeResultParser.HasFileConflicts(
                        mergeController.MergeResult.ResultConflicts),
                    pendingConflicts,
                    isIncomingMerge));
            return false;
        }

        /// <summary>
        /// Run after a regular merge to refresh the views that its result can affect, and the
        /// window title.
        /// </summary>
        static void RefreshRelatedViewsAfterMerge(IWorkspaceWindow workspaceWindow)
        {
            workspaceWindow.RefreshView(ViewType.BranchExplorerView);
            workspaceWindow.RefreshView(ViewType.ItemsView);
            workspaceWindow.RefreshView(ViewType.LocksView);

            workspaceWindow.UpdateTitle();
        }

        /// <summary>
        /// When the checker rejects the needed merges, the user is only informed and the merge view
        /// closes. Otherwise only the first needed merge, at index 0, is offered.
        /// </summary>
        static void ProcessNeededMerges(
            ClientMergeToResult result,
            IViewSwitcher switcher,
            IMergeViewLauncher mMergeViewLauncher,
            IGuiMessage guiMessage)
        {
            if (!ClientMergeToResultChecker.CanProcessNeededMerge(result.NeededMerges))
            {
                NotifyNeededMerges(result.NeededMerges, guiMessage);
                switcher.DisableMergeView();
                switcher.ShowBranchExplorerView();
                return;
            }

            ProcessNeededMerge(
                result.NeededMerges[0], switcher, mMergeViewLauncher, guiMessage);
        }

        static void NotifyNeededMerges(
            List<ClientMergeToResult.MergeInfo> neededMerges,
            IGuiMessage guiMessage)
        {
            // Builds one message listing the needed merges across repositories.
            string message = MergeToNeededMergesMessages.BuildMultiRepoMergeNeededMessage(
                neededMerges);

            guiMessage.ShowMessage(
                PlasticLocalization.GetString(PlasticLocalization.Name.Merge),
                message,
                GuiMessageType.Informative);
        }

        /// <summary>
        /// Asks whether to run the needed merge. Declining closes the merge view and shows the
        /// branch explorer; accepting disables the merge view and launches a new merge-to.
        /// </summary>
        static void ProcessNeededMerge(
            ClientMergeToResult.MergeInfo mergeInfo,
            IViewSwitcher switcher,
            IMergeViewLauncher mMergeViewLauncher,
            IGuiMessage guiMessage)
        {
            if (!guiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.Merge),
                MergeToNeededMergesMessages.BuildMergeNeededQuestion(mergeInfo)))
            {
                switcher.DisableMergeView();
                switcher.ShowBranchExplorerView();
                return;
            }

            switcher.DisableMergeView();
            LaunchMergeTo(mergeInfo, switcher, mMergeViewLauncher, guiMessage);
        }

        static bool UserWantsToRecalculateWithSolvedDirConflicts(
            int solvedDirConflictsCount)
        {
            // True only when the user's answer is the primary response of the recalculation
            // question.
            return ShowQuestion(
                MergeViewTexts.GetSolvedDirectoryConflictQuestion(solvedDirConflictsCount),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ConfirmRecalculateMergeMessage),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CancelButton),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.RecalculateButton),
                null) == GuiMessageResponseButton.Primary;
        }

        static void ShowMergeWithPendingChangesMessage(IMergeView mergeView)
        {
            mergeView.ShowMessage(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeWithPendingChangesTitle),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeWithPendingChangesMessage),
                true);
        }

        /// <summary>
        /// Shows the controller's status text under the merge notification title; the final
        /// argument is false here, whereas the warning messages pass true.
        /// </summary>
        static void ShowMergeNotificationMessage(
            IMergeView mergeView,
            string messageText)
        {
            mergeView.ShowMessage(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.MergeNotificationMessageTitle),
                messageText,
                false);
        }

        /// <summary>
        /// Help shown automatically after an operation, not from the help button.
        /// </summary>
        void ShowHelp(bool hasMergeFinished)
        {
            DoShowHelp(hasMergeFinished, false);
        }

        void DoShowHelp(bool hasMergeFinished, bool bFromHelpButton)
        {
            // The help depends on the merge type, the merge result, where incoming changes were
            // shown from, whether the merge finished and whether there is explain data.
            PlasticGui.Help.ShowHelp.ForMerge(
                mGuiHelp,
                mMergeType,
                mMergeController.MergeResult,
                mShowIncomingChangesFrom,
                hasMergeFinished,
                !mMergeController.ExplainMergeData.IsEmpty(),
                mHelpPanel,
                bFromHelpButton);
        }

        /// <summary>
        /// During a calculation, any CmException is shown as a warning in the view; other paths use
        /// DisplayException, which does so only for CmClientException. Everything else goes to the
        /// global exceptions handler.
        /// </summary>
        void DisplayCalculateMergeException(Exception ex, IMergeView mergeView)
        {
            if (ex is CmException)
            {
                DisplayExceptionAsMessage(ex, mergeView);
                return;
            }

            DisplayException(ex, mMergeView);
        }

        /// <summary>
        /// Client exceptions become a warning message in the merge view; any other exception goes
        /// to the global exceptions handler.
        /// </summary>
        static void DisplayException(Exception ex, IMergeView mergeView)
        {
            if (ex is CmClientException)
            {
                DisplayExceptionAsMessage(ex, mergeView);
                return;
            }

            ExceptionsHandler.DisplayException(ex);
        }

        static void DisplayExceptionAsMessage(Exception ex, IMergeView mergeView)
        {
            mergeView.ShowMessage(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.Warning), ex.Message, true);
        }

        bool IsOperationRunning()
        {
            // True while a calculation, refresh, directory resolution or regular merge processing
            // is under way.
            return mbIsOperationRunning || mbIsProcessingMerge;
        }

        /// <summary>
        /// Decides whether AutoRefresh must recalculate. A changed merge source always does.
        /// Non-incoming views never do otherwise. Incoming views do unless a detector exists and
        /// reports no new changes; with no detector they always recalculate.
        /// </summary>
        static bool NeedsToAutoRefreshView(
            bool isIncomingView,
            INewChangesInWk newChangesInWk,
            MergeSource currentMergeSource,
            MergeSource newMergesSource)
        {
            if (HasMergeSourceChanged(currentMergeSource, newMergesSource))
                return true;

            if (!isIncomingView)
                return false;

            // only calculate the incoming changes dialog merge if a new revision has been detected
            if (newChangesInWk != null && !newChangesInWk.Detected())
                return false;

            return true;
        }

        static bool HasMergeSourceChanged(
            MergeSource currentMergeSource, MergeSource newMergeSource)
        {
            // A null new source means it was not calculated, so it counts as unchanged; a null
            // current source with a new one counts as changed.
            if (newMergeSource == null)
                return false;

            if (currentMergeSource == null)
                return true;

            if (newMergeSource == currentMergeSource)
                return false;

            // Compares repository, source, destination and ancestor changesets and destination
            // branch. Example: same repository with source changeset 10 before and 12 now returns
            // true.
            if (!currentMergeSource.repInfo.Equals(newMergeSource.repInfo))
                return true;

            if (currentMergeSource.srcCsetId != newMergeSource.srcCsetId)
                return true;

            if (currentMergeSource.dstCsetId != newMergeSource.dstCsetId)
                return true;

            if (currentMergeSource.dstBrId != newMergeSource.dstBrId)
                return true;

            if (currentMergeSource.ancestorCsetId != newMergeSource.ancestorCsetId)
                return true;

            return false;
        }

        /// <summary>
        /// Builds the tree shown by the view. Incoming merges use the incoming builder, which
        /// ignores the checked-state manager and the cherry-pick flag. The tree then gets user
        /// names and comments resolved. It is called from background delegates, so that resolution
        /// runs off the UI thread.
        /// </summary>
        static MergeChangesTree BuildMergeChangesTree(
            MergeViewCheckedStateManager checkedStateManager,
            bool isIncomingMerge,
            bool isCherrypickMerge,
            RepId repId,
            MergeTreeResult resultConflicts,
            MountPointWithPath rootMountPoint,
            MergeChangesTree.IGetConflictResolution getConflictResolution,
            IResolveChangeset resolveChangeset)
        {
            MergeChangesTree mergeChangesTree = isIncomingMerge ?
                MergeChangesTree.BuildForIncomingChangesView(
                    repId, resultConflicts, getConflictResolution,
                    rootMountPoint) :
                MergeChangesTree.BuildForMergeView(
                    checkedStateManager, repId, resultConflicts,
                    getConflictResolution, rootMountPoint,
                    isCherrypickMerge);

            ResolveUserNamesAndComments(
                mergeChangesTree,
                resolveChangeset);

            return mergeChangesTree;
        }

        static void ResolveUserNamesAndComments(
            MergeChangesTree mergeChangesTree,
            IResolveChangeset resolveChangeset)
        {
            // Resolves user names first, then changeset comments through the shared resolver.
            mergeChangesTree.ResolveUserNames(
                new MergeChangesTree.ResolveUserName());
            mergeChangesTree.ResolveComments(resolveChangeset);
        }

        static bool IsAutoRefreshDisabledBecauseExceptionHappened(
            DateTime now,
            DateTime lastExceptionDateTime)
        {
            // Uses local time for both values; with the DateTime.MinValue start the difference is
            // far above the limit, so auto refresh stays enabled.
            return (now - lastExceptionDateTime).TotalSeconds <
                MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION;
        }

        /// <summary>
        /// Loads the needed merge's source changeset in the background, then opens a new changeset
        /// merge-to from it into the destination branch. A loading failure is shown as an error and
        /// nothing is launched.
        /// </summary>
        static void LaunchMergeTo(
            ClientMergeToResult.MergeInfo mergeInfo,
            IViewSwitcher switcher,
            IMergeViewLauncher mMergeViewLauncher,
            IGuiMessage guiMessage)
        {
            ChangesetInfo csetInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                csetInfo = Plastic.API.GetChangesetInfoFromId(
                    mergeInfo.Mount.RepSpec, mergeInfo.SourceChangesetId);
            },
            /*afterOperationDelegate*/ delegate
            {
                if (waiter.Exception != null)
                {
                    guiMessage.ShowError(waiter.Exception.Message);
                    return;
                }

                mMergeViewLauncher.MergeFromInterval(
                    mergeInfo.Mount.RepSpec,
                    csetInfo,
                    mergeInfo.DestinationBranchInfo,
                    EnumMergeType.ChangesetMergeTo,
                    false);
            });
        }

        /// <summary>
        /// Maps the merge type to the feature-use event name; any type not listed gives an empty
        /// string.
        /// </summary>
        static string GetFeatureUseEvent(EnumMergeType mergeType)
        {
            switch (mergeType)
            {
                case EnumMergeType.BranchLabelMerge:
                    return "merge branch";
                case EnumMergeType.BranchCherryPick:
                    return "cherry-pick branch";
                case EnumMergeType.LabelMerge:
                    return "merge label";
                case EnumMergeType.ChangesetCherryPick:
                    return "cherry-pick changeset";
                case EnumMergeType.ChangesetIntervalCherryPick:
                    return "interval cherry-pick changeset";
                case EnumMergeType.CherrypickSubtractiveMerge:
                    return "subtractive merge changeset";
                case EnumMergeType.IntervalCherrypickSubtractiveMerge:
                    return "interval subtractive merge changeset";
                case EnumMergeType.ChangesetMerge:
                    return "merge changeset";
                case EnumMergeType.BranchMergeTo:
                    return "merge-to branch";
                case EnumMergeType.LabelMergeTo:
                    return "merge-to label";
                case EnumMergeType.ChangesetMergeTo:
                    return "merge-to changeset";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Default implementation that asks OverlappedCalculator for the working branch.
        /// </summary>
        public class GetWorkingBranch : IGetWorkingBranch
        {
            BranchInfo IGetWorkingBranch.GetWorkingBranch(WorkspaceInfo wkInfo)
            {
                return OverlappedCalculator.GetWorkingBranch(wkInfo);
            }
        }

        readonly WorkspaceInfo mWkInfo;
        readonly EnumMergeType mMergeType;
        /// <summary>
        /// Switches the class to incoming-changes behaviour: auto refresh, title updates, closing
        /// on finish and the incoming tree builder.
        /// </summary>
        readonly bool mbIsIncomingMerge;

        readonly PlasticGui.Help.GuiHelp mGuiHelp;
        readonly PlasticGui.Help.ShowHelp.IHelpPanel mHelpPanel;
        readonly IProgressControls mProgressControls;
        readonly INewChangesInWk mNewChangesInWk;
        readonly IMergeController mMergeController;
        readonly IMergeView mMergeView;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IGetWorkingBranch mGetWorkingBranch;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly MergeViewCheckedStateManager mCheckedStateManager;
        readonly ShowIncomingChangesFrom mShowIncomingChangesFrom;
        /// <summary>
        /// Shared with the controller: its Log feeds the progress text, and its Cancel flag is
        /// raised by Cancel and reset after processing.
        /// </summary>
        readonly PlasticNotifier mPlasticNotifier;
        readonly IApplyShelveReport mApplyShelveReport;

        /// <summary>
        /// Set by calculations, refreshes and directory resolution; cleared first in their
        /// after-steps.
        /// </summary>
        bool mbIsOperationRunning = false;
        bool mbIsProcessingMerge = false;
        /// <summary>
        /// Time of the last failed calculation; DateTime.MinValue means none has failed yet.
        /// </summary>
        DateTime mDateTimeLastExceptionRaisedDuringRefresh = DateTime.MinValue;

        /// <summary>
        /// Seconds during which AutoRefresh stays off after a failed calculation.
        /// </summary>
        const int MAX_SECONDS_TO_DISABLE_AUTO_REFRESH_BY_EXCEPTION = 60;

        static ILog mLog = LogManager.GetLogger("MergeViewLogic");
    }
}
