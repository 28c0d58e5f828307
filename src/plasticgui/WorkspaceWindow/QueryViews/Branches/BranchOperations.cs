/*
 * Runs the branch commands of a branch view: create, switch, merge, cherry-pick, merge-to, merge
 * request, code review, rename, hide, unhide and delete, plus static helpers that walk a branch's
 * parent chain. Most server-side commands follow one pattern. Progress is shown on the optional
 * progress controls and the API call runs in a ThreadWaiter work delegate. The after delegate then
 * hides progress and either displays the exception and stops, or refreshes the affected views.
 * Switching goes to a SwitchController built on first use from the constructor's dependencies, and
 * merges go to the injected merge view launcher. DeleteBranch can fall back to HideBranch for the
 * branches whose deletion failed.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.IssueTrackers;
using PlasticGui.WorkspaceWindow.MergeRequest;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using PlasticGui.WorkspaceWindow.Update;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    /// <summary>
    /// Serves one view: mCurrentView is that view and mViewType is its type, so after a create or
    /// rename the other branch views are refreshed without refreshing this one a second time.
    /// </summary>
    public class BranchOperations
    {
        /// <summary>
        /// Only stores the arguments and validates nothing. progressControls may be null, since
        /// every use is guarded, while mCurrentView, mWorkspaceWindow and mMergeViewLauncher are
        /// called without checks. The reports, questioner builders, updaters and the
        /// switch-and-shelve dialog are kept only to build the SwitchController later.
        /// </summary>
        public BranchOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IMergeViewLauncher mergeViewLauncher,
            IQueryRefreshableView currentView,
            ViewType viewType,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            IApplyShelveReport applyShelveReport,
            SwitchController.IContinueWithPendingChangesQuestionerBuilder
                continueWithPendingChangesQuestionerBuilder,
            IShelvePendingChangesQuestionerBuilder
                shelvePendingChangesQuestionerBuilder,
            IApplyShelveWithConflictsQuestionerBuilder
                applyShelveWithConflictsQuestionerBuilder,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            SwitchAndShelve.IEnableSwitchAndShelveFeatureDialog
                enableSwitchAndShelveFeatureDialog)
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
            mMergeViewLauncher = mergeViewLauncher;
            mCurrentView = currentView;
            mProgressControls = progressControls;
            mViewType = viewType;
            mUpdateReport = updateReport;
            mApplyShelveReport = applyShelveReport;
            mContinueWithPendingChangesQuestionerBuilder =
                continueWithPendingChangesQuestionerBuilder;
            mShelvePendingChangesQuestionerBuilder =
                shelvePendingChangesQuestionerBuilder;
            mApplyShelveWithConflictsQuestionerBuilder =
                applyShelveWithConflictsQuestionerBuilder;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mEnableSwitchAndShelveFeatureDialog =
                enableSwitchAndShelveFeatureDialog;
        }

        /// <summary>
        /// Does nothing unless branchCreationData.Result is true. The branch is created and, when a
        /// task is attached, that task is marked open in the same work delegate. A failure in
        /// either step therefore shows the exception and skips both the refresh and the switch. The
        /// two delegate arguments are only forwarded to the switch.
        /// </summary>
        public void CreateBranch(
            BranchCreationData branchCreationData,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            if (!branchCreationData.Result)
                return;

            // A null parent branch name is tracked as creating a top level branch.
            TrackFeatureUseEvent.For(
                branchCreationData.RepSpec,
                branchCreationData.ParentBranchInfo.BranchName == null ?
                    "create top level branch" :
                    "create branch");

            if (mProgressControls != null)
            {
                mProgressControls.ShowProgress(PlasticLocalization.GetString(
                    PlasticLocalization.Name.CreatingBranch,
                    branchCreationData.BranchName));
            }

            // Both are assigned inside the work delegate and read by the after and UI delegates,
            // so they are declared outside the lambdas.
            BranchInfo newBranchInfo = null;
            string progressText = string.Empty;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // progressText is rewritten before each step so the UI delegate can show which
                    // step is running.
                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingBranch,
                        branchCreationData.BranchName);

                    newBranchInfo = Plastic.API.CreateChildBranchFromChangeset(
                        branchCreationData.RepSpec,
                        branchCreationData.ParentBranchInfo,
                        branchCreationData.ChangesetId,
                        branchCreationData.BranchName,
                        branchCreationData.Comments);

                    // With no task to mark, the work ends once the branch exists.
                    if (branchCreationData.TaskToMarkAsOpenData == null)
                        return;

                    TaskToMarkAsOpenData taskToMarkAsOpenData =
                        branchCreationData.TaskToMarkAsOpenData;

                    progressText = PlasticLocalization.GetString(
                        PlasticLocalization.Name.MarkingTaskAsOpen,
                        taskToMarkAsOpenData.TaskId,
                        taskToMarkAsOpenData.Extension.GetExtensionName());

                    Plastic.API.MarkTaskAsOpen(
                        taskToMarkAsOpenData.Extension,
                        new List<string> { taskToMarkAsOpenData.TaskId },
                        taskToMarkAsOpenData.IssueTrackerUser);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Progress is hidden before the exception check so it is cleared on both the
                    // error and the success path.
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The current view is refreshed with the new branch selected.
                    // RefreshOtherBranchRelatedViews then skips mViewType, so that view is not
                    // refreshed twice.
                    mCurrentView.RefreshAndSelect(newBranchInfo);
                    RefreshOtherBranchRelatedViews(mViewType);

                    // The switch starts only after creation succeeded and the views were
                    // refreshed. It uses the same SwitchController as SwitchToBranch.
                    if (!branchCreationData.SwitchToBranch)
                        return;

                    GetSwitchController().SwitchToBranch(
                        branchCreationData.RepSpec,
                        newBranchInfo,
                        beforeStartingOperationDelegate,
                        endOperationDelegate);
                },
                /*afterOperationUIDelegate*/ delegate
                {
                    // Shows whichever step text the work delegate last stored in progressText.
                    if (mProgressControls != null)
                    {
                        mProgressControls.ShowProgress(progressText);
                    }
                }
            );
        }

        /// <summary>
        /// Only records the usage event and hands everything to the shared SwitchController.
        /// </summary>
        public void SwitchToBranch(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                repSpec,
                "switch branch");

            GetSwitchController().SwitchToBranch(
                repSpec,
                branchInfo,
                beforeStartingOperationDelegate,
                endOperationDelegate);
        }

        /// <summary>
        /// Merge and cherry-pick differ only in the EnumMergeType given to the launcher; in both,
        /// branchInfo is the merge source.
        /// </summary>
        public void MergeBranch(
            RepositorySpec repSpec,
            BranchInfo branchInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                branchInfo,
                EnumMergeType.BranchLabelMerge,
                false);
        }

        public void CherrypickBranch(
            RepositorySpec repSpec,
            BranchInfo branchInfo)
        {
            mMergeViewLauncher.MergeFrom(
                repSpec,
                branchInfo,
                EnumMergeType.BranchCherryPick,
                false);
        }

        /// <summary>
        /// A null destination makes this a no-op, with no message shown. Otherwise the launcher
        /// gets the source and destination branches with merge type BranchMergeTo.
        /// </summary>
        public void MergeToBranch(
            RepositorySpec repSpec, BranchInfo srcBranchInfo, BranchInfo dstBranchInfo)
        {
            if (dstBranchInfo == null)
                return;

            mMergeViewLauncher.MergeFromInterval(
                repSpec,
                srcBranchInfo,
                dstBranchInfo,
                EnumMergeType.BranchMergeTo,
                false);
        }

        /// <summary>
        /// Fully delegated to CreateMergeRequest.Run with this instance's workspace, window and
        /// progress controls.
        /// </summary>
        public void CreateMergeRequest(RepositorySpec repSpec, MergeRequestCreationData data,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            PlasticGui.WorkspaceWindow.MergeRequest.CreateMergeRequest.Run(
                mWkInfo, repSpec, data, mWorkspaceWindow, mProgressControls, openCodeReviewWindow);
        }

        /// <summary>
        /// Returns without tracking or progress if either argument is null. The review data is
        /// built from the branch and the repository's server before progress is shown, so its title
        /// can go into the progress text.
        /// </summary>
        public void CreateReview(RepositorySpec repSpec, BranchInfo branch,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            if (repSpec == null || branch == null)
                return;

            TrackFeatureUseEvent.For(repSpec, "create code review for branch");

            ReviewInfo reviewDataToCreate = BuildReviewInfo.FromBranch(branch, repSpec.Server);

            PlasticLocalization.Name progressName = PlasticLocalization.Name.CreatingCodeReview;
            if (mProgressControls != null)
            {
                mProgressControls.ShowProgress(PlasticLocalization.GetString(progressName, reviewDataToCreate.Title));
            }

            ReviewInfo createdReviewInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    createdReviewInfo = Plastic.API.CreateReview(repSpec, reviewDataToCreate);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A missing window or a null result ends quietly with no error shown, and the
                    // merge requests view is then not refreshed either.
                    if (openCodeReviewWindow == null)
                        return;

                    if (createdReviewInfo == null)
                        return;

                    openCodeReviewWindow.Show(mWkInfo, repSpec, createdReviewInfo, branch, true);

                    mWorkspaceWindow.RefreshView(ViewType.MergeRequestsView);
                }
            );
        }

        /// <summary>
        /// A parent branch id of -1 marks a branch with no parent, the same sentinel that ends the
        /// loop in GetAncestorBranches.
        /// </summary>
        public static bool IsTopLevelBranch(BranchInfo branch)
        {
            return branch.ParentBranchId == -1;
        }

        /// <summary>
        /// Uses a new BranchResolver; the overload below lets callers supply their own resolver.
        /// </summary>
        public static List<BranchInfo> GetAncestorBranches(RepositorySpec repSpec, BranchInfo sourceBranch)
        {
            return GetAncestorBranches(repSpec, sourceBranch, new BranchResolver());
        }

        /// <summary>
        /// Walks up the parent chain from sourceBranch, nearest parent first, without sourceBranch
        /// itself. Example: if C's parent is B and B's parent is the top-level A, the result for C
        /// is [B, A]. A null or top-level source gives an empty list. A parent id the resolver
        /// cannot find ends the walk and returns the ancestors found so far.
        /// </summary>
        public static List<BranchInfo> GetAncestorBranches(RepositorySpec repSpec, BranchInfo sourceBranch,
            IBranchResolver branchResolver)
        {
            List<BranchInfo> result = new List<BranchInfo>();

            if (sourceBranch == null)
                return result;

            long parentBranchId = sourceBranch.ParentBranchId;
            while (parentBranchId != -1)
            {
                BranchInfo parentBranch = branchResolver.GetBranchInfo(repSpec, parentBranchId);

                if (parentBranch == null)
                {
                    break;
                }
                result.Add(parentBranch);

                parentBranchId = parentBranch.ParentBranchId;
            }
            return result;
        }

        /// <summary>
        /// Does nothing unless Result is true. After the rename, the current view selects the
        /// branch returned by the API, not the one that was passed in.
        /// </summary>
        public void RenameBranch(BranchRenameData branchRenameData)
        {
            if (!branchRenameData.Result)
                return;

            TrackFeatureUseEvent.For(
                branchRenameData.RepSpec,
                "rename branch");
            BranchInfo renamedBranch = null;

            if (mProgressControls != null)
            {
                mProgressControls.ShowProgress(PlasticLocalization.GetString(
                    PlasticLocalization.Name.RenamingBranch,
                    branchRenameData.NewName));
            }

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    renamedBranch = Plastic.API.RenameBranch(
                        mWkInfo,
                        branchRenameData.RepSpec,
                        branchRenameData.BranchInfo,
                        branchRenameData.NewName);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mCurrentView.RefreshAndSelect(renamedBranch);
                    RefreshOtherBranchRelatedViews(mViewType);

                    // These refreshes run only on success. Unlike delete and hide, the locks view
                    // is not refreshed here.
                    mWorkspaceWindow.RefreshView(ViewType.ChangesetsView);
                    mWorkspaceWindow.RefreshView(ViewType.ItemsView);
                    mWorkspaceWindow.RefreshView(ViewType.LabelsView);
                    mWorkspaceWindow.UpdateTitle();
                });
        }

        /// <summary>
        /// Returns false only when the user declines, before any work starts. Once the user
        /// confirms, it returns true whether or not the hide later fails, because failures are
        /// reported through the exception display. bFromDeleteBranch switches to the
        /// delete-specific alert that shows exceptionMessage and records an extra usage event.
        /// </summary>
        public bool HideBranch(
            IList<RepositorySpec> repositories,
            IList<BranchInfo> branchesToHide,
            bool bFromDeleteBranch = false,
            string exceptionMessage = null)
        {
            if (!UserConfirmsHide(branchesToHide, bFromDeleteBranch, exceptionMessage))
                return false;

            if (bFromDeleteBranch)
            {
                // Reads repositories[0], so this path needs at least one repository; DeleteBranch
                // passes the repositories of its failed branches.
                TrackFeatureUseEvent.For(
                    repositories[0],
                    "hide branch from delete branch");
            }

            if (mProgressControls != null)
            {
                // A single branch picks the singular message. GetBranchNames joins every name into
                // the message argument.
                mProgressControls.ShowProgress(PlasticLocalization.GetString(
                    branchesToHide.Count == 1 ?
                    PlasticLocalization.Name.HidingBranch :
                    PlasticLocalization.Name.HidingBranches, GetBranchNames(branchesToHide)));
            }

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.HideBranches(repositories, branchesToHide);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    RefreshViewsAfterDeleteOrHideOperation();
                }
            );

            return true;
        }

        /// <summary>
        /// Unlike HideBranch, it asks for no confirmation and records no usage event; on success it
        /// refreshes the same set of views.
        /// </summary>
        public void UnhideBranch(
            IList<RepositorySpec> repositories,
            IList<BranchInfo> branchesToUnhide)
        {
            if (mProgressControls != null)
            {
                mProgressControls.ShowProgress(PlasticLocalization.GetString(
                    branchesToUnhide.Count == 1 ?
                    PlasticLocalization.Name.UnhidingBranch :
                    PlasticLocalization.Name.UnhidingBranches, GetBranchNames(branchesToUnhide)));
            }

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.UnhideBranches(repositories, branchesToUnhide);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    RefreshViewsAfterDeleteOrHideOperation();
                }
            );
        }

        /// <summary>
        /// repositories and branchesToDelete are parallel lists, so entry i of each describes one
        /// deletion and both need the same length and order. Each branch is deleted in its own try
        /// block, so one failure does not stop the rest. Failed branches are collected together
        /// with their repositories. Only the last exception is kept, both for display and for the
        /// hide alert.
        /// </summary>
        public void DeleteBranch(
            IList<RepositorySpec> repositories,
            IList<BranchInfo> branchesToDelete,
            DeleteBranchOptions deleteBranchOptions,
            bool showHiddenOption = true)
        {
            // Tracks against the first repository only, which needs a non-empty list.
            TrackFeatureUseEvent.For(repositories[0], "delete branch");

            if (mProgressControls != null)
            {
                mProgressControls.ShowProgress(
                    PlasticLocalization.GetString(
                        branchesToDelete.Count == 1 ?
                            PlasticLocalization.Name.DeletingBranch :
                            PlasticLocalization.Name.DeletingBranches,
                        GetBranchNames(branchesToDelete)));
            }

            List<BranchInfo> undeletableBranches = new List<BranchInfo>();
            List<RepositorySpec> undeletableBranchesRepSpecs = new List<RepositorySpec>();
            Exception deleteBranchException = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    for (int i = 0; i < branchesToDelete.Count; i++)
                    {
                        try
                        {
                            Plastic.API.DeleteBranch(
                                mWkInfo,
                                repositories[i],
                                branchesToDelete[i],
                                deleteBranchOptions);
                        }
                        catch (Exception e)
                        {
                            ExceptionsHandler.LogException("DeleteBranch", e);
                            deleteBranchException = e;
                            undeletableBranches.Add(branchesToDelete[i]);
                            undeletableBranchesRepSpecs.Add(repositories[i]);
                        }
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (mProgressControls != null)
                    {
                        mProgressControls.HideProgress();
                    }

                    // Per-branch failures are caught inside the loop, so they do not reach
                    // waiter.Exception; they are handled below.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Every branch was deleted: refresh and finish.
                    if (undeletableBranches.Count == 0)
                    {
                        RefreshViewsAfterDeleteOrHideOperation();
                        return;
                    }

                    // With showHiddenOption false, the views are refreshed only if at least one
                    // deletion succeeded, and then the last error is shown. Example: 3 requested
                    // and 1 failed gives 3 > 1, so the views refresh before the error appears.
                    if (!showHiddenOption)
                    {
                        if (branchesToDelete.Count > undeletableBranches.Count)
                        {
                            RefreshViewsAfterDeleteOrHideOperation();
                        }

                        ExceptionsHandler.DisplayException(deleteBranchException);

                        return;
                    }

                    // Otherwise the failed branches are offered for hiding, together with the last
                    // error's message. If the user accepts, HideBranch's own after delegate
                    // refreshes the views, so nothing more happens here.
                    if (HideBranch(
                        undeletableBranchesRepSpecs,
                        undeletableBranches,
                        true,
                        deleteBranchException.Message))
                    {
                        return;
                    }

                    // If hiding was declined, the views are refreshed only when some branch was
                    // actually deleted; when every deletion failed they are left as they were.
                    if (branchesToDelete.Count > undeletableBranches.Count)
                    {
                        RefreshViewsAfterDeleteOrHideOperation();
                    }
                }
            );
        }

        /// <summary>
        /// Refreshes the branch views including the current one, plus the changesets and locks
        /// views and the title. Unlike RefreshOtherBranchRelatedViews, it does not skip mViewType.
        /// </summary>
        void RefreshViewsAfterDeleteOrHideOperation()
        {
            mWorkspaceWindow.RefreshView(ViewType.BranchesView);
            mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
            mWorkspaceWindow.RefreshView(ViewType.BranchesListPopup);
            mWorkspaceWindow.RefreshView(ViewType.ChangesetsView);
            mWorkspaceWindow.RefreshView(ViewType.LocksView);

            mWorkspaceWindow.UpdateTitle();
        }

        /// <summary>
        /// From the delete path, the delete alert is always shown and the don't-ask setting is
        /// ignored. Otherwise, when confirmation is turned off in the GUI config, the hide goes
        /// ahead without asking.
        /// </summary>
        static bool UserConfirmsHide(
            IList<BranchInfo> branchesToHide,
            bool bFromDeleteBranch,
            string exceptionMessage)
        {
            if (bFromDeleteBranch)
                return DeleteObjectsAlert.ShowHideBranchAlert(branchesToHide, exceptionMessage);

            if (!PlasticGuiConfig.Get().Configuration.AskForConfirmationToHideBranch)
                return true;

            bool bDontAskAgainChecked;
            GuiMessage.GuiMessageResponseButton response = GuiMessage.ShowQuestionWithCheckBox(
                PlasticLocalization.GetString(PlasticLocalization.Name.HideBranchConfirmationTitle),
                branchesToHide.Count > 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.HideBranchConfirmationMessagePlural) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.HideBranchConfirmationMessageSingular),
                PlasticLocalization.GetString(PlasticLocalization.Name.HideButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                null,
                GuiMessage.GuiMessageType.None,
                new MultiLinkLabelData(PlasticLocalization.GetString(PlasticLocalization.Name.DontAskMeAgain)),
                out bDontAskAgainChecked);

            // The don't-ask choice is saved even when the user presses Cancel, so later hides skip
            // the question.
            if (bDontAskAgainChecked)
            {
                PlasticGuiConfig.Get().Configuration.AskForConfirmationToHideBranch = false;
                PlasticGuiConfig.Get().Save();
            }

            // Button1 is the first button passed, Hide, so only that button confirms.
            return response == GuiMessage.GuiMessageResponseButton.Button1;
        }

        /// <summary>
        /// Each name is appended as a leading space plus a trailing comma, then the last character
        /// is removed. Example: main and task1 become " main, task1", keeping the leading space.
        /// The removal needs at least one branch in the list.
        /// </summary>
        string GetBranchNames(IList<BranchInfo> branchInfos)
        {
            System.Text.StringBuilder branchNamesValueBuilder = new System.Text.StringBuilder();

            foreach (BranchInfo branchInfo in branchInfos)
            {
                branchNamesValueBuilder.AppendFormat(
                    " {0},", branchInfo.BranchName);
            }
            branchNamesValueBuilder.Remove(
                branchNamesValueBuilder.Length - 1, 1);
            return branchNamesValueBuilder.ToString();
        }

        /// <summary>
        /// Built on first use and then reused, so every switch started from this instance shares
        /// one controller and the dependencies captured at construction.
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
        /// Skips currentViewType because callers have already refreshed that view through
        /// mCurrentView.RefreshAndSelect.
        /// </summary>
        void RefreshOtherBranchRelatedViews(ViewType currentViewType)
        {
            if (currentViewType != ViewType.BranchesView)
                mWorkspaceWindow.RefreshView(ViewType.BranchesView);
            if (currentViewType != ViewType.BranchExplorerView)
                mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
            if (currentViewType != ViewType.BranchesListPopup)
                mWorkspaceWindow.RefreshView(ViewType.BranchesListPopup);
        }

        /// <summary>
        /// Null until GetSwitchController first runs; it is the only field that is not readonly.
        /// </summary>
        SwitchController mSwitchController;

        readonly IShelvePendingChangesQuestionerBuilder
            mShelvePendingChangesQuestionerBuilder;

        readonly IApplyShelveWithConflictsQuestionerBuilder
            mApplyShelveWithConflictsQuestionerBuilder;

        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly SwitchAndShelve.IEnableSwitchAndShelveFeatureDialog
            mEnableSwitchAndShelveFeatureDialog;

        readonly
            SwitchController.IContinueWithPendingChangesQuestionerBuilder
                mContinueWithPendingChangesQuestionerBuilder;

        readonly IUpdateReport mUpdateReport;

        readonly IApplyShelveReport mApplyShelveReport;

        readonly IMergeViewLauncher mMergeViewLauncher;

        readonly IQueryRefreshableView mCurrentView;
        /// <summary>
        /// May be null; every use in this class is guarded.
        /// </summary>
        readonly IProgressControls mProgressControls;
        /// <summary>
        /// The type of the view behind mCurrentView, used so that view is not refreshed twice.
        /// </summary>
        readonly ViewType mViewType;
        readonly IWorkspaceWindow mWorkspaceWindow;
        readonly WorkspaceInfo mWkInfo;
    }
}
