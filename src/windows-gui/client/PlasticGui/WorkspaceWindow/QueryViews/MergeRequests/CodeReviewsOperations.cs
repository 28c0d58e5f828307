/*
 * Opens, deletes and switches to the targets of code reviews and merge requests, and reads the
 * data the review views show, such as source names, destination branches and descriptions. Most
 * operations run their repository calls through a thread waiter. The first delegate does the work
 * and stores its result in a captured local. The second delegate runs afterwards: it hides
 * progress, shows any exception and then acts on that local. Instances hold the workspace window,
 * the progress controls and the switch dependencies. The static helpers need only a repository
 * spec and review data.
 */
using System;
using System.Collections;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.MergeRequest;
using ILaunchCodeReviewWindow = PlasticGui.WorkspaceWindow.CodeReview.ILaunchCodeReviewWindow;
using PlasticGui.WorkspaceWindow.MergeRequest.Conversation;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.Update;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.QueryViews;
using Codice.Client.Common.EventTracking;
using static PlasticGui.SwitchAndShelve;

namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public class CodeReviewsOperations
    {
        /// <summary>
        /// Builds the switch controller on first use from the dependencies stored by the
        /// constructor, then returns that same instance on every later call. Only SwitchToBranch
        /// reaches it, so a view that never switches never builds one.
        /// </summary>
        SwitchController GetSwitchController()
        {
            if (mSwitchController == null)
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

            return mSwitchController;
        }

        /// <summary>
        /// Stores every collaborator as given; nothing is checked for null here, so a null progress
        /// control or workspace window only fails once an operation uses it.
        /// </summary>
        public CodeReviewsOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IMergeViewLauncher mergeViewLauncher,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            IApplyShelveReport applyShelveReport,
            SwitchController.IContinueWithPendingChangesQuestionerBuilder continueWithPendingChangesQuestionerBuilder,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IApplyShelveWithConflictsQuestionerBuilder applyShelveWithConflictsQuestionerBuilder,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog)
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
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
            mEnableSwitchAndShelveFeatureDialog = enableSwitchAndShelveFeatureDialog;
        }

        public void Open(
            RepositorySpec repSpec,
            ReviewInfo reviewInfo,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            // The instance overload never selects the review changes tab and always uses the
            // stored progress controls and workspace info.
            Open(repSpec, reviewInfo, false,
                mProgressControls,
                mWkInfo, openCodeReviewWindow);
        }

        public static void Open(
            RepositorySpec repSpec,
            ReviewInfo reviewInfo,
            bool bShowReviewChangesTab,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            // A missing repository spec or review returns silently, before any progress is shown.
            if (repSpec == null || reviewInfo == null)
                return;

            // Progress controls are optional here, unlike in Delete and SwitchToBranch, which use
            // the stored controls without a null check.
            if (progressControls != null)
            {
                progressControls.ShowProgress(PlasticLocalization.GetString(
                    PlasticLocalization.Name.ObtainingCodeReviewInfo, reviewInfo.Title));
            }

            // Written by the first delegate and read by the second, so it has to be declared
            // outside both.
            RepObjectInfo repObjectInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    repObjectInfo = ResolveTargetObject(
                        repSpec, reviewInfo);
                },
                delegate
                {
                    // Progress is hidden before any other check, so it also goes away after an
                    // error or an empty result.
                    if (progressControls != null)
                    {
                        progressControls.HideProgress();
                    }

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A null result means the target type is neither a branch nor a changeset, or
                    // the lookup found nothing; no window opens and no message is shown.
                    if (repObjectInfo == null)
                        return;

                    openCodeReviewWindow.Show(
                        wkInfo, repSpec, reviewInfo, repObjectInfo, bShowReviewChangesTab);
                }
            );
        }

        public static void OpenFromPlasticLink(
            RepositorySpec repSpec,
            ReviewInfo reviewInfo,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            if (repSpec == null || reviewInfo == null)
                return;

            // Unlike Open, this resolves the target on the calling thread with no progress and no
            // exception handling, so a failed lookup throws to the caller.
            RepObjectInfo repObjectInfo = ResolveTargetObject(
                repSpec, reviewInfo);

            if (repObjectInfo == null)
                return;

            // No workspace info is passed, so the window opens without a workspace context and
            // without the review changes tab.
            openCodeReviewWindow.Show(
                null, repSpec, reviewInfo, repObjectInfo, false);
        }

        public void Delete(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            // The user must confirm in the alert first; a declined alert does nothing at all, not
            // even the tracking event.
            if (!DeleteObjectsAlert.ShowReviewsAlert(reviewInfo))
                return;

            TrackFeatureUseEvent.For(repSpec, reviewInfo.IsMergeRequest ?
                "delete merge request" :
                "delete code review");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.DeletingCodeReview, reviewInfo.Title));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                delegate
                {
                    Plastic.API.DeleteReview(repSpec, reviewInfo);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // After a successful delete the merge requests view is always refreshed. For a
                    // merge request, the branches view and the branch explorer view are refreshed
                    // as well. None of these refreshes run when the delete threw.
                    mWorkspaceWindow.RefreshView(ViewType.MergeRequestsView);

                    if (reviewInfo.IsMergeRequest)
                    {
                        mWorkspaceWindow.RefreshView(ViewType.BranchesView);
                        mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                    }
                }
            );
        }

        public void SwitchToBranch(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            TrackFeatureUseEvent.For(repSpec, reviewInfo.IsMergeRequest ?
                "switch from merge request" :
                "switch from code review");

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.ObtainingCodeReviewInfo, reviewInfo.Title));

            BranchInfo branchInfo = null;
            // Unlike Open and Delete, this waiter is created with an argument.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate
                {
                    // The review target id is looked up as a branch whatever the target type is.
                    branchInfo = BranchInfoCache.GetBranch(repSpec, reviewInfo.TargetId);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A branch that cannot be found ends the operation silently, without starting
                    // a switch.
                    if (branchInfo == null)
                        return;

                    GetSwitchController().SwitchToBranch(
                        repSpec, branchInfo, null, null);
                }
            );
        }

        /// <summary>
        /// Names the reviewed object for display. A branch gives its name, and a changeset gives
        /// its id with a prefix, so changeset 42 becomes "cs:42". Any other object gives an empty
        /// string.
        /// </summary>
        public static string GetSourceName(RepObjectInfo reviewedObject)
        {
            BranchInfo branchInfo = reviewedObject as BranchInfo;

            if (branchInfo != null)
                return branchInfo.Name;

            ChangesetInfo csInfo = reviewedObject as ChangesetInfo;

            if (csInfo != null)
                return "cs:" + csInfo.ChangesetId.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Loads the reviewed object according to the review target type. Branches come from the
        /// branch cache and changesets from the API, and any other type gives null. Open and
        /// OpenFromPlasticLink depend on that null to open nothing.
        /// </summary>
        public static RepObjectInfo ResolveTargetObject(
            RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            if (reviewInfo.TargetType == ObjectType.Branch)
                return BranchInfoCache.GetBranch(repSpec, reviewInfo.TargetId);

            if (reviewInfo.TargetType == ObjectType.Changeset)
                return Plastic.API.GetChangesetInfoFromId(repSpec, reviewInfo.TargetId);

            return null;
        }

        public static string GetDestinationBranchName(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            // Plain code reviews have no merge destination, so they get an empty string instead of
            // a lookup.
            if (!reviewInfo.IsMergeRequest)
                return string.Empty;

            return BranchInfoCache.GetProtectedBranchName(repSpec, reviewInfo.MergeDestinationBranchId);
        }

        /// <summary>
        /// Returns the newest description comment of a review, or null when the comment list is
        /// null or holds no description. For example, with descriptions stamped 10:00 and 11:00
        /// UTC, the 11:00 one is picked.
        /// </summary>
        public static ConversationComment GetDescription(
            RepositorySpec repSpec, long reviewId)
        {
            IList comments = Plastic.API.GetReviewComments(repSpec, reviewId);

            if (comments == null)
                return null;

            CodeReviewCommentInfo newest = null;

            foreach (CodeReviewCommentInfo comment in comments)
            {
                if (!IsDescription(comment))
                    continue;

                // The strict comparison means that on equal timestamps the description met first
                // in the list is kept.
                if (newest == null || comment.UtcTimeStamp > newest.UtcTimeStamp)
                    newest = comment;
            }

            if (newest == null)
                return null;

            return BuildConversationComments.FromCommentInfo(repSpec, newest);
        }

        /// <summary>
        /// A comment counts as a description only when it is a status change comment and its text
        /// passes the timeline description check.
        /// </summary>
        static bool IsDescription(CodeReviewCommentInfo comment)
        {
            return comment.Type == CodeReviewCommentType.StatusChange && TimelineCommentSpec.IsDescription(comment.Comment);
        }

        /// <summary>
        /// Stays null until GetSwitchController first runs.
        /// </summary>
        SwitchController mSwitchController;
        IProgressControls mProgressControls;
        IWorkspaceWindow mWorkspaceWindow;
        WorkspaceInfo mWkInfo;

        readonly IEnableSwitchAndShelveFeatureDialog mEnableSwitchAndShelveFeatureDialog;
        readonly IShelvePendingChangesQuestionerBuilder mShelvePendingChangesQuestionerBuilder;
        readonly IApplyShelveWithConflictsQuestionerBuilder mApplyShelveWithConflictsQuestionerBuilder;

        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly SwitchController.IContinueWithPendingChangesQuestionerBuilder mContinueWithPendingChangesQuestionerBuilder;
        readonly IUpdateReport mUpdateReport;
        readonly IApplyShelveReport mApplyShelveReport;
        readonly IMergeViewLauncher mMergeViewLauncher;
    }
}
