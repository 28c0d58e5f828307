/*
 * Runs a check-in from the pending changes view as a chain of background steps. Each step is
 * started by a thread waiter, and its after-delegate starts the next: dependency search, applying
 * local changes, then the check-in itself. Checkin diverts to the incoming changes view when
 * incoming changes are in progress; otherwise it grows the selection with dependencies and
 * CheckinWithLocalChanges turns it into the paths that PerformCheckin checks in. PerformCheckin
 * stores the request in fields for RepeatCheckin and resets the result fields through
 * InitializeVars. RunCheckin, on the worker thread, writes merge and result state that the
 * after-delegate and Finish read, while UpdateProgress polls the running operation from the
 * progress delegate. CheckinToADifferentBranch first switches the workspace to another branch and
 * can then continue into Checkin.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Commands.CheckIn;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using Codice.Client.BaseCommands;
using PlasticGui.WorkspaceWindow.MergeRequest;
using System.Linq;

using static Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class CheckinOperation
    {
      /// <summary>
      /// Source changeset of the merge the check-in required; RunCheckin sets it on a merge-needed
      /// error at the workspace root, and InitializeVars clears it before each run.
      /// </summary>
      internal Codice.CM.Common.ChangesetInfo MergeSrcChangeset
        {
            get { return mMergeSrcChangeset; }
        }
        /// <summary>
        /// Becomes true when the last run threw CannotPerformPartialCheckinException, and stays
        /// true until ClearHasAllMergeChangesRequiredError or the next PerformCheckin resets it.
        /// </summary>
        internal bool HasAllMergeChangesRequiredError
        {
            get { return mbHasAllMergeChangesRequiredError; }
        }

        public CheckinOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IPendingChangesView view,
            IProgressControls progressControls,
            OpenedCodeReviewWindows openedCodeReviewWindows,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mSwitcher = switcher;
            mMergeViewLauncher = mergeViewLauncher;
            mView = view;
            mProgressControls = progressControls;
            mOpenedCodeReviewWindows = openedCodeReviewWindows;
            mPendingChangesUpdater = pendingChangesUpdater;

            // Built once per operation; it keeps the dependencies found by the last search so that
            // Checkin's worker step can add them to the selection.
            mDependenciesHandler = new DependenciesHandler(
                mWkInfo, mView, new CheckinChangesDependenciesChecker());
        }

        internal void ClearHasAllMergeChangesRequiredError()
        {
            mbHasAllMergeChangesRequiredError = false;
        }

        /// <summary>
        /// Entry point for a check-in on the current branch. changesToCheckin is changed in place,
        /// because found dependencies are appended to it, and that grown list is the one that gets
        /// checked in.
        /// </summary>
        internal void Checkin(
            List<ChangeInfo> changesToCheckin,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // Written on the worker thread and read in the after-delegate; when it is true the
            // dependency search and the check-in are both skipped.
            bool bShowIncomingChanges = false;
            string progressText = PlasticLocalization.GetString(PlasticLocalization.Name.SearchingDependencies);
            mProgressControls.ShowProgress(progressText);
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    //Check incoming changes
                    if (Plastic.API.IsIncomingChangesInProgress(mWkInfo))
                    {
                        bShowIncomingChanges = true;
                        return;
                    }
                    mDependenciesHandler.SearchDependencies(
                        changesToCheckin,
                        dependenciesCandidates);
                    // Reassigning the captured variable makes the progress delegate, which reads
                    // progressText on each tick, switch to the applying-dependencies text.
                    progressText = PlasticLocalization.GetString(PlasticLocalization.Name.ApplyingDependencies);
                    // Appends each found change and its dependencies to changesToCheckin; the same
                    // list object goes on to CheckinWithLocalChanges.
                    mDependenciesHandler.AddDependenciesToSelectedItems(changesToCheckin);
                },
                /*afterOperationDelegate*/ delegate{
                    //Check the error
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        // On failure the pending changes are refreshed, if an updater was given,
                        // and the chain stops before any check-in.
                        if (mPendingChangesUpdater != null)
                            mPendingChangesUpdater.Update(DateTime.Now);
                        return;
                    }

                    if (bShowIncomingChanges)
                    {
                        mProgressControls.HideProgress();
                        ShowIncomingChanges.FromCheckin(mWkInfo, mMergeViewLauncher, mProgressControls);
                    }
                    else
                    {
                        CheckinWithLocalChanges(
                        changesToCheckin,
                        comment,
                        taskToBeLinkedData,
                        endOperationDelegate,
                        successOperationDelegate);
                    }
                },
                /*progressControl*/ delegate{
                    mProgressControls.ShowProgress(progressText);
                }
            );
        }

        /// <summary>
        /// Moves the pending changes to targetBranch by switching the workspace to it. With
        /// MoveAndCheckin it then runs the full Checkin chain, including the incoming-changes check
        /// and the dependency search; otherwise it only refreshes the views.
        /// </summary>
        internal void CheckinToADifferentBranch(
            MoveChangesMode moveChangesMode,
            BranchInfo targetBranch,
            List<ChangeInfo> changesToCheckin,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.MovingChangesToTargetBranch));
            waiter.Execute(
                /*threadOperationDelegate*/ delegate {
                    // Runs on the worker thread; an exception from either branch call ends up in
                    // waiter.Exception and is displayed below.
                    MoveChangesToTargetBranch(mWkInfo, targetBranch);
                },
                /*afterOperationDelegate*/ delegate {
                //Check the error
                mProgressControls.HideProgress();
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                if (moveChangesMode == MoveChangesMode.MoveAndCheckin)
                {
                    Checkin(
                        changesToCheckin,
                        dependenciesCandidates,
                        comment,
                        taskToBeLinkedData,
                        endOperationDelegate,
                        successOperationDelegate);
                    return;
                }

                // Only the move-only mode reaches this point; the views that depend on the branch
                // the workspace is on are reloaded.
                if (mPendingChangesUpdater != null)
                    mPendingChangesUpdater.Update(DateTime.Now);

                mWindow.RefreshView(ViewType.BranchesView);
                mWindow.RefreshView(ViewType.BranchExplorerView);
                mWindow.RefreshView(ViewType.HistoryView);
                mWindow.RefreshView(ViewType.ItemsView);
                mWindow.RefreshView(ViewType.LocksView);
            });
        }

        /// <summary>
        /// Applies local changes to the selected items for a check-in on the worker thread,
        /// collects the resulting pending paths, and passes them to PerformCheckin.
        /// </summary>
        void CheckinWithLocalChanges(
            List<ChangeInfo> selectedItems,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.ApplyLocalChanges));

            // Carries the paths from the worker thread to the after-delegate.
            ThreadSafeValue<string[]> pathsToCi = new ThreadSafeValue<string[]>();
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    LocalChangesApplierResult applierResult = ApplyLocalChanges.Apply(mWkInfo, selectedItems, ApplyLocalChanges.Operation.Checkin);
                    // A null applier result leaves the value null, which becomes an empty list
                    // below; RunCheckin then checks in the workspace client path.
                    pathsToCi.Value = applierResult == null ? null : applierResult.PendingChangesPaths.ToArray();
                },
                /*afterOperationDelegate*/ delegate
                {
                    //Check the error
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        if (mPendingChangesUpdater != null)
                            mPendingChangesUpdater.Update(DateTime.Now);
                        return;
                    }
                    
                    List<string> pathsToProceed = new List<string>();
                    if (pathsToCi.Value != null)
                        pathsToProceed.AddRange(pathsToCi.Value);

                    PerformCheckin(
                        selectedItems,
                        pathsToProceed,
                        comment,
                        taskToBeLinkedData,
                        endOperationDelegate,
                        successOperationDelegate);
                }
            );
        }

        /// <summary>
        /// Performs the check-in with paths that are already resolved. The request is stored in
        /// fields so that RepeatCheckin can send it again without redoing the dependency and
        /// local-change steps.
        /// </summary>
        void PerformCheckin(
            List<ChangeInfo> changesToCheckin,
            List<string> pathsToProceed,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // When the window reports another operation in progress, this hides progress and
            // returns without calling endOperationDelegate or Finish.
            if (mWindow.CheckOperationInProgress())
            {
                mProgressControls.HideProgress();
                return;
            }

            mLog.DebugFormat("Starting the checkin operation ...");

            // A null list becomes an empty one so that Finish's CleanCheckedElements and later
            // repeats always get a list.
            mChangesToCheckin = changesToCheckin == null ?
                new List<ChangeInfo>() :
                changesToCheckin;
            mPathsToProceed = pathsToProceed;
            mComment = comment;
            mTaskToBeLinkedData = taskToBeLinkedData;

            // Has to run before the worker starts, so that UpdateProgress and the after-delegate
            // don't see the operation, result or merge flags of a previous run.
            InitializeVars();

            // Created with the start time and handed to each progress refresh through
            // UpdateProgress.
            BuildProgressSpeedAndRemainingTime.ProgressData progressState = new BuildProgressSpeedAndRemainingTime.ProgressData( DateTime.Now);

            mWindow.ShowCheckinProgress();
            mProgressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.Checkin));

            string defaultComment = string.Empty; 

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    RunCheckin();

                    // Computed on the worker thread, only when RunCheckin didn't throw; it becomes
                    // the header of the next comment in the view.
                    defaultComment = GetDefaultComment.GetHeaderStr(mWkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mProgressControls.HideProgress();
                    // Finish runs before the outcome is checked, so progress ends and views
                    // refresh even on errors; when a merge is needed, Finish only ends progress.
                    Finish(endOperationDelegate);

                    //Check the error
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }
                    else if (mbIsMergeNeeded)
                    {
                        ShowIncomingChanges.FromCheckin(mWkInfo, mMergeViewLauncher, mProgressControls);
                    }
                    else
                    {
                        // The success callback gets the repository spec and the last created
                        // changeset id, and only when a result exists.
                        if (successOperationDelegate != null && mCheckInResult != null)
                            successOperationDelegate(mCheckInResult.RepSpec, mCheckInResult.LastCreatedChangesetId);

                        // The comment goes into the recent comments only on this success path.
                        SaveCheckinComment(mComment);
                        mView.SetDefaultComment(defaultComment);

                        if (!String.IsNullOrEmpty(mLogCheckinInIssueTrackerErrorMessage))
                            GuiMessage.ShowWarning(mLogCheckinInIssueTrackerErrorMessage);
                    }

                },
                /*progressControl*/ delegate { UpdateProgress(progressState); }
            );
        }

        /// <summary>
        /// Runs PerformCheckin again with the changes, paths, comment and task data that the last
        /// PerformCheckin stored, so it only makes sense after such a run.
        /// </summary>
        internal void RepeatCheckin(
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            PerformCheckin(
                mChangesToCheckin,
                mPathsToProceed,
                mComment,
                mTaskToBeLinkedData,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Runs on the worker thread. The paths default to the workspace client path when empty.
        /// The check-in operation is kept in a field while it runs, and merge-needed or partial
        /// check-in errors are turned into state fields.
        /// </summary>
        void RunCheckin()
        {
            try
            {
                List<string> paths = new List<string>(mPathsToProceed);

                // Example: an empty mPathsToProceed sends one path, mWkInfo.ClientPath.
                if (paths.Count == 0)
                    paths.Add(mWkInfo.ClientPath);

                CheckinParams checkinParams = new CheckinParams();
                checkinParams.paths = paths.ToArray();
                checkinParams.comment = mComment;
                checkinParams.time = DateTime.MinValue;

                checkinParams.flags = CheckinFlags.UpdateBeforeCheckin;

                // Stored in the field before Run blocks, so that UpdateProgress on the progress
                // callback can read its status and cancel it meanwhile.
                mCheckInOperation = Plastic.API.CreateCheckInOperation();
                mCheckInResult = mCheckInOperation.Run(mWkInfo, checkinParams);

                // A null result skips the issue tracker and task steps; Finish then also skips its
                // result-dependent steps.
                if (mCheckInResult == null)
                    return;

                // Any issue tracker failure message is written back through ref and shown as a
                // warning after a successful check-in.
                OperationExtensionManager.Checkin(
                    GetIssueTrackerExtension(),
                    mCheckInResult,
                    mComment,
                    mTaskToBeLinkedData != null ? mTaskToBeLinkedData.LinkedTasks : null,
                    ref mLogCheckinInIssueTrackerErrorMessage);

                // Tasks are marked as open only when task data was given.
                if (mTaskToBeLinkedData == null)
                    return;

                Plastic.API.MarkTaskAsOpen(
                    mTaskToBeLinkedData.IssueTrackerExtension.Extension,
                    mTaskToBeLinkedData.MarkAsOpenTasks,
                    mTaskToBeLinkedData.IssueTrackerUser);
            }
            catch (CmClientMergeNeededException e)
            {
                // Only a merge needed on the workspace root mount is handled; for any other mount
                // the exception propagates to the waiter and is displayed as an error.
                if (!e.Mount.IsWorkspaceRoot)
                    throw;

                mLog.InfoFormat("Merge needed when checking in");

                // Swallowing the exception leaves waiter.Exception null; this flag then routes the
                // after-delegate to incoming changes and makes Finish skip its cleanup.
                mbIsMergeNeeded = true;
                mMergeSrcChangeset = Plastic.API.GetChangesetInfoFromId(
                    mWkInfo, e.SrcCset);
            }
            catch (Codice.Client.Common.CannotPerformPartialCheckinException)
            {
                // The flag is set before rethrowing, so callers can read
                // HasAllMergeChangesRequiredError after the error is shown.
                mbHasAllMergeChangesRequiredError = true;
                throw;
            }
        }

        /// <summary>
        /// Called on each progress tick. It does nothing until RunCheckin has created the operation
        /// or while no status is available.
        /// </summary>
        void UpdateProgress(BuildProgressSpeedAndRemainingTime.ProgressData progressState)
        {
            if (mCheckInOperation == null)
                return;

            CheckinStatus status = mCheckInOperation.GetCheckinStatus();
            if (status == null)
                return;

            // Cancellation is forwarded only while the status isn't already Cancelling, so
            // repeated ticks after a cancel don't request it again.
            if (mWindow.HasCheckinCancelled() &&
               status.Status != EnumCheckinStatus.Cancelling)
            {
                mCheckInOperation.Cancel();
            }

            mWindow.RefreshCheckinProgress(status, progressState);
        }

        /// <summary>
        /// Prefers the extension of the linked task data; otherwise it looks one up for the
        /// repository of the result's workspace, which needs mCheckInResult to be non-null.
        /// </summary>
        IssueTrackerExtension GetIssueTrackerExtension()
        {
            if (mTaskToBeLinkedData != null)
                return mTaskToBeLinkedData.IssueTrackerExtension;

            return (IssueTrackerExtension)IssueTrackerExtensionCache.GetIssueTracker(
                Codice.Client.BaseCommands.Config.GlobalConfig.Instance,
                Plastic.API.GetRepositorySpec(mCheckInResult.wkInfo));
        }

        /// <summary>
        /// Always ends the check-in progress. Unless a merge is needed, it clears linked tasks and
        /// checked elements, refreshes views and calls endOperationDelegate, even after a failed
        /// check-in. Only with a result does it go on to clear comments, update code review windows
        /// and report trigger errors.
        /// </summary>
        void Finish(Action endOperationDelegate)
        {
            mLog.DebugFormat("Finishing the checkin operation ...");

            mWindow.EndCheckinProgress();

            if (mbIsMergeNeeded)
                return;

            mView.CleanLinkedTasks();
            mView.CleanCheckedElements(mChangesToCheckin);

            mWindow.UpdateTitle();

            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            mWindow.RefreshView(ViewType.BranchesView);
            mWindow.RefreshView(ViewType.BranchExplorerView);
            mWindow.RefreshView(ViewType.ChangesetsView);
            mWindow.RefreshView(ViewType.ItemsView);
            mWindow.RefreshView(ViewType.HistoryView);
            mWindow.RefreshView(ViewType.LocksView);
            mWindow.RefreshView(ViewType.MergeRequestsView);

            if (endOperationDelegate != null)
                endOperationDelegate();
                    
            // With an exception or a null result, the remaining steps are skipped.
            if (!HasCheckinResult())
                return;

            mView.ClearComments();

            if (mOpenedCodeReviewWindows != null)
            {
                mOpenedCodeReviewWindows.Update(
                    mCheckInResult.RepSpec, 
                    mCheckInResult.WorkingBrId,
                    mCheckInResult.AreChangeRequestsApplied);
            }
            
            // A failing after-check-in trigger on the server is shown even though the check-in
            // itself produced a result.
            if (mCheckInResult.AfterServerCheckInTriggerException != null)
            {
                ExceptionsHandler.DisplayException(mCheckInResult.AfterServerCheckInTriggerException);
            }

            // The merge view is disabled unless IsIncomingChangesView returns true.
            if (mSwitcher.IsIncomingChangesView())
                return;

            mSwitcher.DisableMergeView();
        }

        void InitializeVars()
        {
            mbIsMergeNeeded = false;
            mMergeSrcChangeset = null;
            mbHasAllMergeChangesRequiredError = false;
            mLogCheckinInIssueTrackerErrorMessage = null;
            mCheckInOperation = null;
            mCheckInResult = null;
        }

        bool HasCheckinResult()
        {
            return mCheckInResult != null;
        }

        void SaveCheckinComment(string value)
        {
            // Stores the comment in the recent comments for this workspace id, limited to the
            // configured comment history size.
            RecentCommentsSettings.SaveRecentComment(
                PlasticGuiConfig.GetConfigFile(), "PendingChangesView",
                mWkInfo.Id, PlasticGuiConfig.Get().Configuration.CommentsHistorySize, value);
        }


        /// <summary>
        /// Both calls run in order on the worker thread; if UpdateCheckoutBranch throws, the switch
        /// isn't attempted.
        /// </summary>
        void MoveChangesToTargetBranch(WorkspaceInfo wkInfo, BranchInfo targetBranch)
        {
            Plastic.API.UpdateCheckoutBranch(wkInfo, targetBranch);

            Plastic.API.SwitchToBranch(wkInfo, targetBranch);
        }

        readonly WorkspaceInfo mWkInfo;

        readonly IWorkspaceWindow mWindow;
        readonly IPendingChangesView mView;
        readonly IViewSwitcher mSwitcher;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IProgressControls mProgressControls;
        readonly OpenedCodeReviewWindows mOpenedCodeReviewWindows;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly DependenciesHandler mDependenciesHandler;

        /// <summary>
        /// Request fields written by PerformCheckin and read again by RepeatCheckin.
        /// </summary>
        List<ChangeInfo> mChangesToCheckin;
        List<string> mPathsToProceed;
        string mComment;
        TaskToBeLinkedData mTaskToBeLinkedData;

        /// <summary>
        /// Per-run result state, reset by InitializeVars, written on the worker thread and read
        /// after it completes.
        /// </summary>
        bool mbIsMergeNeeded = false;
        ChangesetInfo mMergeSrcChangeset;
        bool mbHasAllMergeChangesRequiredError = false;
        string mLogCheckinInIssueTrackerErrorMessage = null;

        /// <summary>
        /// Shared between RunCheckin and UpdateProgress on different threads; it is null between
        /// InitializeVars and the creation of the operation.
        /// </summary>
        ICheckinOperation mCheckInOperation = null;
        CheckinResult mCheckInResult = null;

        static readonly Codice.LogWrapper.ILog mLog =
            Codice.LogWrapper.LogManager.GetLogger("CheckinOperation");
    }
}
