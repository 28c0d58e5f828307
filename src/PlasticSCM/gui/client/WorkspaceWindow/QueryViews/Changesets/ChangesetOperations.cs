/*
 * Runs the changeset commands of the workspace GUI: creating a branch, labelling, opening a code
 * review, switching, the merge and cherry-pick variants, moving and deleting. Each command that
 * calls the server shows a progress message and runs its API call inside an IThreadWaiter. A
 * second delegate then hides the progress, reports any exception, and refreshes the affected
 * views. Move and delete first check whether the target is the workspace's working branch or
 * working changeset. If it is, they refuse while the workspace has pending changes and run a full
 * workspace update afterwards. Switching goes through one SwitchController that is built on first
 * use and kept in mIwitchController's place, the mSwitchController field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.IssueTrackers;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.QueryViews;
using PlasticGui.WorkspaceWindow.Update;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.MergeRequest;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using static PlasticGui.SwitchAndShelve;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    /// <summary>
    /// Holds the collaborators every command needs, so views only pass the repository, the
    /// changeset data and the completion callbacks.
    /// </summary>
    public class ChangesetOperations
    {
        /// <summary>
        /// Stores each collaborator as given and performs no null checks. At use, only
        /// mOpenedCodeReviewWindows is tested for null, so every other argument must be non-null
        /// for the commands that use it.
        /// </summary>
        public ChangesetOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            IApplyShelveReport applyShelveReport,
            SwitchController.IContinueWithPendingChangesQuestionerBuilder
                continueWithPendingChangesQuestionerBuilder,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IApplyShelveWithConflictsQuestionerBuilder applyShelveWithConflictsQuestionerBuilder,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater,
            OpenedCodeReviewWindows openedCodeReviewWindows,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog)
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
            mSwitcher = switcher;
            mMergeViewLauncher = mergeViewLauncher;
            mProgressControls = progressControls;
            mUpdateReport = updateReport;
            mApplyShelveReport = applyShelveReport;
            mContinueWithPendingChangesQuestionerBuilder = continueWithPendingChangesQuestionerBuilder;
            mShelvePendingChangesQuestionerBuilder = shelvePendingChangesQuestionerBuilder;
            mApplyShelveWithConflictsQuestionerBuilder = applyShelveWithConflictsQuestionerBuilder;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mOpenedCodeReviewWindows = openedCodeReviewWindows;
            mWorkspaceModeNotificationUpdater = workspaceModeNotificationUpdater;
            mEnableSwitchAndShelveFeatureDialog = enableSwitchAndShelveFeatureDialog;
        }

        public void CreateBranch(
            BranchCreationData branchCreationData,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            // A false Result means the branch dialog was not accepted, so nothing is created and
            // neither delegate is called.
            if (branchCreationData.Result == false)
                return;

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingBranch, branchCreationData.BranchName));

            BranchInfo newBranchInfo = null;

            string progressText = string.Empty;

            // The waiter takes three delegates: the background work, the completion step, and a
            // third that shows progressText again. Because the background work reassigns
            // progressText before each server call, the progress label follows the step it has
            // reached.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingBranch, branchCreationData.BranchName);

                    // newBranchInfo is captured here so the completion delegate can switch to the
                    // new branch without querying it again.
                    newBranchInfo = Plastic.API.CreateChildBranchFromChangeset(
                        branchCreationData.RepSpec, branchCreationData.ParentBranchInfo,
                        branchCreationData.ChangesetId, branchCreationData.BranchName,
                        branchCreationData.Comments);

                    // With no task data, the background work ends after creating the branch, and
                    // the completion still refreshes the views and may switch.
                    if (branchCreationData.TaskToMarkAsOpenData == null)
                        return;

                    TaskToMarkAsOpenData taskToMarkAsOpenData = branchCreationData.TaskToMarkAsOpenData;

                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.MarkingTaskAsOpen,
                            taskToMarkAsOpenData.TaskId,
                            taskToMarkAsOpenData.Extension.GetExtensionName());

                    Plastic.API.MarkTaskAsOpen(
                        taskToMarkAsOpenData.Extension,
                            new List<string>() { taskToMarkAsOpenData.TaskId },
                            taskToMarkAsOpenData.IssueTrackerUser);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    // Any exception stops here, including one thrown while marking the task after
                    // the branch already exists. In that case the branch and explorer views are
                    // not refreshed and no switch happens.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);

                    // Switching is optional and only happens after a successful creation. The
                    // caller's before and end delegates are handed to the switch controller, so
                    // they are not invoked when no switch is requested.
                    if (!branchCreationData.SwitchToBranch)
                        return;

                    GetSwitchController().SwitchToBranch(
                        branchCreationData.RepSpec, newBranchInfo,
                        beforeStartingOperationDelegate,
                        endOperationDelegate);
                },
                delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        public void LabelChangeset(ChangesetLabelData changesetLabelData)
        {
            if (changesetLabelData.Result == false)
                return;

            // Records the feature use before any server call, so it is counted even if labelling
            // later fails.
            TrackFeatureUseEvent.For(
                changesetLabelData.RepSpec, "apply label");

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LabellingChangeset,
                changesetLabelData.LabelName, changesetLabelData.ChangesetId));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    Plastic.API.MkLabel(changesetLabelData.RepSpec, changesetLabelData.LabelName,
                        changesetLabelData.ChangesetId, changesetLabelData.Comments);

                    // Without LabelAllXlinks, only the changeset in this repository gets the
                    // label.
                    if (!changesetLabelData.LabelAllXlinks)
                        return;

                    if (changesetLabelData.XlinksToLabel == null)
                    {
                        // the user may have not clicked on the refresh button
                        // so we'll obtain it here as an extra step
                        changesetLabelData.XlinksToLabel = Plastic.API.GetXLinksInChangesetTree(
                            changesetLabelData.RepSpec, changesetLabelData.ChangesetId);
                    }

                    // The same label name and comments are applied in every xlinked repository
                    // listed in XlinksToLabel.
                    Plastic.API.MkLabelInAllXlinkedRepositories(changesetLabelData.XlinksToLabel,
                        changesetLabelData.LabelName, changesetLabelData.Comments);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    // An exception in either the main label or the xlinked labels skips the
                    // refresh, even though the main label may already have been created.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mWorkspaceWindow.RefreshView(ViewType.LabelsView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        public void CreateCodeReview(
            RepositorySpec repSpec,
            RepObjectInfo targetObject,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            // A missing repository or target is ignored silently, with no message shown.
            if (repSpec == null ||
                targetObject == null)
                return;

            // Only changesets can be reviewed from here, and any other RepObjectInfo is ignored.
            if (!(targetObject is ChangesetInfo))
                return;

            TrackFeatureUseEvent.For(repSpec, "create code review for changeset");

            // The review data is built from the changeset and the server of repSpec before the
            // progress message, because its Title is part of that message.
            ReviewInfo reviewDataToCreate = BuildReviewInfo.FromChangeset(
                (ChangesetInfo)targetObject, repSpec.Server);

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CreatingCodeReview,
                    reviewDataToCreate.Title));

            ReviewInfo createdReviewInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    createdReviewInfo = Plastic.API.CreateReview(repSpec, reviewDataToCreate);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Without a window launcher, or when the API returned no review, the method
                    // returns before the merge requests view is refreshed. The refresh therefore
                    // only happens together with showing the new review.
                    if (openCodeReviewWindow == null)
                        return;

                    if (createdReviewInfo == null)
                        return;

                    openCodeReviewWindow.Show(
                        mWkInfo, repSpec, createdReviewInfo, targetObject, true);

                    mWorkspaceWindow.RefreshView(ViewType.MergeRequestsView);
                });
        }

        /// <summary>
        /// Delegates to the shared switch controller, creating it if this is the first switch.
        /// </summary>
        public void SwitchToChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            GetSwitchController().SwitchToChangeset(
                repSpec, csetInfo,
                beforeStartingOperationDelegate,
                endOperationDelegate);
        }

        /// <summary>
        /// Opens the merge view for the changeset. The merge, cherry-pick and subtractive methods
        /// below differ only in the EnumMergeType passed, and all pass false as the last argument.
        /// </summary>
        public void MergeChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                csetInfo,
                EnumMergeType.ChangesetMerge,
                false);
        }

        public void CherryPickChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                csetInfo,
                EnumMergeType.ChangesetCherryPick,
                false);
        }

        public void SubtractiveChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                csetInfo,
                EnumMergeType.CherrypickSubtractiveMerge,
                false);
        }

        public void SubtractiveChangesetInterval(
            RepositorySpec repSpec,
            ChangesetInfo iniCsetInfo,
            ChangesetInfo endCsetInfo)
        {
            // The interval variants hand both the first and last changesets of the range to the
            // launcher.
            mMergeViewLauncher.MergeFromInterval(
                repSpec,
                iniCsetInfo,
                endCsetInfo,
                EnumMergeType.IntervalCherrypickSubtractiveMerge,
                false);
        }

        public void CherryPickChangesetInterval(
            RepositorySpec repSpec,
            ChangesetInfo iniCsetInfo,
            ChangesetInfo endCsetInfo)
        {
            mMergeViewLauncher.MergeFromInterval(
                repSpec,
                iniCsetInfo,
                endCsetInfo,
                EnumMergeType.ChangesetIntervalCherryPick,
                false);
        }

        /// <summary>
        /// Merges from the source changeset into a destination branch through the interval
        /// overload, with the branch taking the place of the end changeset.
        /// </summary>
        public void MergeToChangeset(
            RepositorySpec repSpec,
            ChangesetInfo srcCsetInfo,
            BranchInfo dstBranchInfo)
        {
            // No destination branch means the selection was cancelled, so no merge view opens.
            if (dstBranchInfo == null)
                return;

            mMergeViewLauncher.MergeFromInterval(
                repSpec,
                srcCsetInfo,
                dstBranchInfo,
                EnumMergeType.ChangesetMergeTo,
                false);
        }

        public void MoveChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            BranchInfo targetBranch,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.MovingChangeset));

            bool bWorkingBranch = false;

            waiter.Execute(
                delegate
                {
                    // Resolving the working branch needs a server call, so it runs on the
                    // background thread. The move counts as on the working branch when the
                    // changeset's BranchId equals that branch's Id.
                    bWorkingBranch = csetInfo.BranchId ==
                        Plastic.API.GetWorkingBranch(mWkInfo).Id;
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A move on the working branch takes the stricter path: it checks for pending
                    // changes and then updates the whole workspace.
                    if (bWorkingBranch)
                    {
                        PerformMoveChangesetInWorkingBranch(
                            repSpec,
                            csetInfo,
                            targetBranch,
                            endOperationDelegate,
                            successOperationDelegate);
                        return;
                    }

                    // Any other branch is moved directly without a workspace update.
                    PerformMoveChangeset(
                        repSpec,
                        csetInfo,
                        targetBranch,
                        false,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        public void DeleteChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            // Confirmation comes first, on the calling thread, so a refusal starts no progress or
            // background work.
            if (!UserWantsToDeleteChangeset(repSpec, csetInfo, mWkInfo))
                return;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingChangeset));

            bool bWorkingChangeset = false;

            waiter.Execute(
                delegate
                {
                    // GetWorkingChangeset returns an id that is compared with the changeset's
                    // ChangesetId. Equality routes the delete through the working-changeset path
                    // below.
                    bWorkingChangeset = csetInfo.ChangesetId ==
                        Plastic.API.GetWorkingChangeset(repSpec, mWkInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (bWorkingChangeset)
                    {
                        DeleteWorkingChangeset(
                            mWkInfo,
                            csetInfo,
                            repSpec,
                            endOperationDelegate,
                            successOperationDelegate);
                        return;
                    }

                    PerformDeleteChangeset(
                        mWkInfo,
                        csetInfo,
                        repSpec,
                        false,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        /// <summary>
        /// Moving a changeset from the working branch requires a workspace without pending changes.
        /// It then moves with bUpdateFullWorkspace set to true.
        /// </summary>
        void PerformMoveChangesetInWorkingBranch(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            BranchInfo targetBranch,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            bool bHasChanges = false;

            waiter.Execute(
                delegate
                {
                    // Loading pending changes can be slow, so the check runs in the background
                    // under its own progress message.
                    bHasChanges = Plastic.API.WorkspaceHasChanges(mWkInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // With pending changes the move is abandoned after a warning, and the end and
                    // success delegates are not called.
                    if (bHasChanges)
                    {
                        GuiMessage.ShowWarning(
                            PlasticLocalization.GetString(
                            PlasticLocalization.Name.CannotMoveCsetWithPendingChanges));
                        return;
                    }

                    PerformMoveChangeset(
                        repSpec,
                        csetInfo,
                        targetBranch,
                        true,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        /// <summary>
        /// Moves the changeset on the server. A full workspace update follows only when the caller
        /// determined it was on the working branch.
        /// </summary>
        void PerformMoveChangeset(
            RepositorySpec repSpec,
            ChangesetInfo csetInfo,
            BranchInfo targetBranch,
            bool bUpdateFullWorkspace,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.MovingChangeset));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    Plastic.API.MoveChangeset(repSpec, csetInfo, targetBranch);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The end and success delegates are only forwarded to the workspace update. A
                    // move without a full update never invokes them, nor does a move that failed.
                    if (bUpdateFullWorkspace)
                    {
                        UpdateWorkspace(
                            mWkInfo,
                            mWorkspaceWindow,
                            mSwitcher,
                            mMergeViewLauncher,
                            mUpdateReport,
                            mPendingChangesUpdater,
                            mIncomingChangesUpdater,
                            mShelvedChangesUpdater,
                            endOperationDelegate,
                            successOperationDelegate,
                            mWorkspaceModeNotificationUpdater);
                    }

                    // Runs whether or not the update was started, so the list views refresh in
                    // both paths.
                    UpdateViewsAfterMove(bUpdateFullWorkspace);
                });
        }

        /// <summary>
        /// The changesets, branches and labels views are always refreshed. The items and branch
        /// explorer views are refreshed only when no full workspace update was started.
        /// </summary>
        void UpdateViewsAfterMove(bool bUpdateFullWorkspace)
        {
            mWorkspaceWindow.RefreshView(ViewType.ChangesetsView);
            mWorkspaceWindow.RefreshView(ViewType.BranchesView);
            mWorkspaceWindow.RefreshView(ViewType.LabelsView);

            if (bUpdateFullWorkspace)
                return;

            mWorkspaceWindow.RefreshView(ViewType.ItemsView);
            mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
        }

        /// <summary>
        /// Deleting the working changeset asks a second, specific question and then requires a
        /// workspace without pending changes. It ends with a full workspace update.
        /// </summary>
        void DeleteWorkingChangeset(
            WorkspaceInfo wkInfo,
            ChangesetInfo csetInfo,
            RepositorySpec repSpec,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            if (!UserWantsToDeleteWorkingChangeset())
                return;

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            bool bHasChanges = false;

            waiter.Execute(
                delegate
                {
                    // Uses the wkInfo parameter, which DeleteChangeset passes as mWkInfo.
                    bHasChanges = Plastic.API.WorkspaceHasChanges(wkInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Pending changes block the delete with a warning, and the end and success
                    // delegates are not called.
                    if (bHasChanges)
                    {
                        GuiMessage.ShowWarning(
                            PlasticLocalization.GetString(
                            PlasticLocalization.Name.CannotDeleteCsetWithPendingChanges));
                        return;
                    }

                    PerformDeleteChangeset(
                        wkInfo,
                        csetInfo,
                        repSpec,
                        true,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        /// <summary>
        /// Deletes the changeset on the server unless a pending merge in the workspace involves it.
        /// It then updates the open code review windows and the views.
        /// </summary>
        void PerformDeleteChangeset(
            WorkspaceInfo wkInfo,
            ChangesetInfo csetInfo,
            RepositorySpec repSpec,
            bool bUpdateFullWorkspace,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingChangeset));

            bool bChangesetInvolvedInPendingMerge = false;
            bool bOperationSucceed = false;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    // The pending-merge check reads the workspace status, so it runs in the
                    // background before the delete. When it finds a match, DeleteChangeset is
                    // never called and bOperationSucceed stays false.
                    bChangesetInvolvedInPendingMerge = IsChangesetInvolvedInPendingMerge(csetInfo);

                    if (bChangesetInvolvedInPendingMerge)
                        return;

                    bOperationSucceed = Plastic.API.DeleteChangeset(repSpec, csetInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The pending-merge warning is checked before the success flag, so it takes
                    // priority over the generic cannot-delete warning.
                    if (bChangesetInvolvedInPendingMerge)
                    {
                        ShowCantDeleteChangesetInPendingMergeWarning();
                        return;
                    }

                    // A false result from DeleteChangeset without an exception is reported with
                    // its own warning rather than through the exception handler.
                    if (!bOperationSucceed)
                    {
                        ShowCantDeleteChangesetWarning();
                        return;
                    }

                    // Open code review windows for the changeset's branch are updated only after a
                    // successful delete. This collaborator is optional and may be null.
                    if (mOpenedCodeReviewWindows != null)
                    {
                        mOpenedCodeReviewWindows.Update(
                            repSpec, csetInfo.BranchId, true);
                    }

                    // After deleting the working changeset, the workspace update receives the end
                    // and success delegates, and the changesets view is refreshed at once. The
                    // branch explorer is not refreshed on this path.
                    if (bUpdateFullWorkspace)
                    {
                        UpdateWorkspace(
                            wkInfo,
                            mWorkspaceWindow,
                            mSwitcher,
                            mMergeViewLauncher,
                            mUpdateReport,
                            mPendingChangesUpdater,
                            mIncomingChangesUpdater,
                            mShelvedChangesUpdater,
                            endOperationDelegate,
                            successOperationDelegate,
                            mWorkspaceModeNotificationUpdater);
                        mWorkspaceWindow.RefreshView(ViewType.ChangesetsView);
                        return;
                    }

                    // A non-working changeset gets no workspace update, and the end and success
                    // delegates are never called on this path.
                    mWorkspaceWindow.RefreshView(ViewType.ChangesetsView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// Reads the workspace status and asks the merge searcher which changeset ids each pending
        /// change's merge involves. It returns true on the first change that lists this changeset.
        /// For example, with changes A and B where B involves ids 12 and 15, deleting changeset 15
        /// returns true at B. This runs inside the waiter's background delegate.
        /// </summary>
        bool IsChangesetInvolvedInPendingMerge(ChangesetInfo csetInfo)
        {
            WorkspaceStatusResult status = GetStatus.ForWorkspace(
                mWkInfo,
                GetStatus.DefaultOptions(),
                PendingChangesOptions.GetMovedMatchingOptions());

            // With no pending changes there can be no pending merge, so the searcher is never
            // built.
            if (status.Changes.Count == 0)
                return false;

            ChangesMergesSearcher mergeStatusSearcher = new ChangesMergesSearcher(
                Codice.CM.WorkspaceServer.DataStore.Merge.MergeDataStoreFactory.BuildChangedItemsMergesFinder(mWkInfo));

            foreach (ChangeInfo change in status.Changes)
            {
                if (mergeStatusSearcher.GetInvolvedChangesetIds(change).Contains(csetInfo.ChangesetId))
                    return true;
            }

            return false;
        }

        static bool UserWantsToDeleteChangeset(
            RepositorySpec repository,
            ChangesetInfo csetInfo,
            WorkspaceInfo wkInfo)
        {
            // The question text embeds the changeset spec resolved for this workspace, and the
            // result is true only when the user confirms.
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmDeleteChangesetCaption),
                string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.DeleteChangesetWarning),
                    SpecGenerator.GetSpecFromRepObjectInfo(repository, csetInfo, wkInfo,
                        CmConnection.Get().UnityOrgResolver)),
                PlasticLocalization.GetString(PlasticLocalization.Name.YesButton));
        }

        /// <summary>
        /// Asked in addition to the general confirmation once the changeset proves to be the
        /// workspace's working one.
        /// </summary>
        static bool UserWantsToDeleteWorkingChangeset()
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteWorkingChangesetCaption),
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteWorkingChangeset),
                PlasticLocalization.GetString(PlasticLocalization.Name.YesButton));
        }

        /// <summary>
        /// Shown when the server delete returns false without throwing.
        /// </summary>
        static void ShowCantDeleteChangesetWarning()
        {
            GuiMessage.ShowWarning(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantDeleteChangesetCaption),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantDeleteChangeset));
        }

        /// <summary>
        /// Shown when IsChangesetInvolvedInPendingMerge found the changeset in a pending change's
        /// merge.
        /// </summary>
        static void ShowCantDeleteChangesetInPendingMergeWarning()
        {
            GuiMessage.ShowWarning(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantDeleteChangesetCaption),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantDeleteChangesetInPendingMerge));
        }

        /// <summary>
        /// Builds a fresh UpdateWorkspaceOperation for each call and runs a Normal update. The
        /// caller's end and success delegates go to Run, so their invocation follows that
        /// operation.
        /// </summary>
        static void UpdateWorkspace(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IUpdateReport updateReport,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            Action endOperationDelegate,
            Action successOperationDelegate,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater)
        {
            UpdateWorkspaceOperation updateWorkspaceOperation =
                new UpdateWorkspaceOperation(
                    wkInfo,
                    workspaceWindow,
                    switcher,
                    mergeViewLauncher,
                    updateReport,
                    pendingChangesUpdater,
                    incomingChangesUpdater,
                    shelvedChangesUpdater,
                    workspaceModeNotificationUpdater);

            updateWorkspaceOperation.Run(
                UpdateWorkspaceOperation.UpdateType.Normal,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Creates the SwitchController on the first call and returns the same instance afterwards.
        /// Both SwitchToChangeset and the switch after CreateBranch share its state.
        /// </summary>
        SwitchController GetSwitchController()
        {
            if (mSwitchController == null)
            {
                mSwitchController = new SwitchController(
                    mWkInfo,
                    mWorkspaceWindow,
                    mUpdateReport,
                    mApplyShelveReport,
                    mContinueWithPendingChangesQuestionerBuilder,
                    mShelvePendingChangesQuestionerBuilder,
                    mApplyShelveWithConflictsQuestionerBuilder,
                    mPendingChangesUpdater,
                    mIncomingChangesUpdater,
                    mShelvedChangesUpdater,
                    mMergeViewLauncher,
                    mEnableSwitchAndShelveFeatureDialog);
            }

            return mSwitchController;
        }

        /// <summary>
        /// Stays null until GetSwitchController first runs.
        /// </summary>
        SwitchController mSwitchController;

        readonly IShelvePendingChangesQuestionerBuilder mShelvePendingChangesQuestionerBuilder;
        readonly IApplyShelveWithConflictsQuestionerBuilder mApplyShelveWithConflictsQuestionerBuilder;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly IWorkspaceModeNotificationUpdater mWorkspaceModeNotificationUpdater;
        readonly OpenedCodeReviewWindows mOpenedCodeReviewWindows;
        readonly IEnableSwitchAndShelveFeatureDialog mEnableSwitchAndShelveFeatureDialog;
        readonly SwitchController.IContinueWithPendingChangesQuestionerBuilder mContinueWithPendingChangesQuestionerBuilder;
        readonly IUpdateReport mUpdateReport;
        readonly IApplyShelveReport mApplyShelveReport;
        readonly IViewSwitcher mSwitcher;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IProgressControls mProgressControls;
        readonly IWorkspaceWindow mWorkspaceWindow;
        readonly WorkspaceInfo mWkInfo;
    }
}
