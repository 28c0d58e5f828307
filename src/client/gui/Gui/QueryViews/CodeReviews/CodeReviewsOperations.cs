/*
 * Opens and deletes code reviews. Opening first resolves the review's target, a branch or a
 * changeset, and then hands it with the review to an ILaunchCodeReviewWindow. The instance Open
 * uses the workspace and progress controls given to the constructor, while the static overloads
 * take them as arguments. Open and Delete make their server calls through a thread waiter: they
 * show progress first, then in the completion delegate hide it, report any exception, and only
 * then act. OpenFromPlasticLink does the lookup directly on the calling thread.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.CodeReview;

namespace PlasticGui.WorkspaceWindow.QueryViews.CodeReviews
{
    public class CodeReviewsOperations
    {
        public CodeReviewsOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IProgressControls progressControls)
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
            mProgressControls = progressControls;
        }

        /// <summary>
        /// Always opens without the review changes tab selected.
        /// </summary>
        public void Open(RepositorySpec repSpec, ReviewInfo reviewInfo, ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            Open(repSpec, reviewInfo, false, mProgressControls, mWkInfo, openCodeReviewWindow);
        }

        public static void Open(
            RepositorySpec repSpec, ReviewInfo reviewInfo,
            bool bShowReviewChangesTab,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            ILaunchCodeReviewWindow openCodeReviewWindow
            )
        {
            // A null spec or review is ignored silently, before any progress is shown.
            if (repSpec == null ||
                reviewInfo == null)
                return;

            if (progressControls != null)
            {
                progressControls.ShowProgress(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ObtainingCodeReviewInfo,
                        reviewInfo.Title));
            }

            // Written by the first delegate and read by the second, which the waiter runs after
            // the first one finishes.
            RepObjectInfo targetObject = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    targetObject = ResolveTargetObject(repSpec, reviewInfo);
                },
                delegate
                {
                    // Progress is hidden before any other check, so it is gone after a failure or
                    // an unresolved target as well.
                    if (progressControls != null)
                        progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A review whose target is neither a branch nor a changeset, or whose lookup
                    // returns null, opens nothing and shows no message.
                    if (targetObject == null)
                        return;

                    openCodeReviewWindow.Show(wkInfo,
                        repSpec,
                        reviewInfo,
                        targetObject,
                        bShowReviewChangesTab);
                });
        }

        /// <summary>
        /// Unlike Open, this uses no progress and no waiter. The lookup blocks the caller, any
        /// exception from it reaches the caller, and the window receives a null workspace.
        /// </summary>
        public static void OpenFromPlasticLink(
            RepositorySpec repSpec,
            ReviewInfo reviewInfo,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            if (repSpec == null ||
                reviewInfo == null)
                return;

            RepObjectInfo targetObject = ResolveTargetObject(repSpec, reviewInfo);

            if (targetObject == null)
            {
                return;
            }

            openCodeReviewWindow.Show(null,
                repSpec,
                reviewInfo,
                targetObject,
                false);
        }

        public void Delete(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            if (repSpec == null)
                return;

            if (reviewInfo == null)
                return;

            // Nothing is deleted unless the user confirms the alert.
            if (!DeleteObjectsAlert.ShowReviewsAlert(reviewInfo))
                return;

            // mProgressControls is used without a null check, so this path needs the controls
            // passed to the constructor.
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.DeletingCodeReview,
                    reviewInfo.Title));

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

                    // The reviews view is refreshed only after a successful delete, so the deleted
                    // review drops from the list.
                    mWorkspaceWindow.RefreshView(ViewType.ReviewsView);
                });
        }

        /// <summary>
        /// Picks the lookup by target type: branches come through BranchInfoCache and changesets
        /// straight from the server API. Any other type returns null.
        /// </summary>
        static RepObjectInfo ResolveTargetObject(RepositorySpec repSpec, ReviewInfo reviewInfo)
        {
            if (reviewInfo.TargetType == ObjectType.Branch)
            {
                return BranchInfoCache.GetBranch(repSpec, reviewInfo.TargetId);
            }

            if (reviewInfo.TargetType == ObjectType.Changeset)
            {
                return Plastic.API.GetChangesetInfoFromId(repSpec, reviewInfo.TargetId);
            }
            return null;
        }

        IProgressControls mProgressControls;
        IWorkspaceWindow mWorkspaceWindow;

        Codice.CM.Common.WorkspaceInfo mWkInfo;
    }
}
