/*
 * Creates a merge request on the server from the user's creation data, adds an optional
 * description and the reviewers, then opens the new review in a code review window. Run makes the
 * server calls in the thread waiter's background delegate. It does all UI work (progress, error
 * display, window, view refreshes) in the completion delegate. The description and each reviewer
 * are added separately, and a failure in any of them is logged and collected as a localized
 * message instead of ending the run. The review still opens, and one warning lists what could not
 * be added.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common.Threading;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.CM.Common;
using Codice.LogWrapper;
using PlasticGui.WorkspaceWindow.CodeReview;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class CreateMergeRequest
    {
        public static void Run(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            MergeRequestCreationData data,
            IWorkspaceWindow workspaceWindow,
            IProgressControls progressControls,
            ILaunchCodeReviewWindow openCodeReviewWindow)
        {
            // Missing inputs end the call silently: nothing is tracked, shown or created.
            if (repSpec == null || data == null || data.SourceBranch == null)
                return;

            TrackFeatureUseEvent.For(repSpec, "create merge request");

            ReviewInfo reviewDataToCreate = BuildReviewInfo.ForMergeRequest(data);

            if (progressControls != null)
            {
                progressControls.ShowProgress(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingMergeRequest,
                        reviewDataToCreate.Title));
            }

            // Set on the background thread and read in the completion delegate; it stays null if
            // creation returns nothing, and then the window is not opened.
            ReviewInfo createdReviewInfo = null;
            // Holds one localized message per description or reviewer step that threw; shared by
            // both delegates.
            List<string> partialFailures = new List<string>();
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                createdReviewInfo = Plastic.API.CreateReview(repSpec, reviewDataToCreate);

                // A null result skips the description and reviewers, since both need the new
                // review's id.
                if (createdReviewInfo == null)
                    return;

                if (!string.IsNullOrEmpty(data.Description))
                    TryAddDescription(repSpec, createdReviewInfo.Id, data.Description, partialFailures);

                if (data.Reviewers != null)
                {
                    foreach (SEID reviewer in data.Reviewers)
                    {
                        TryAddReviewer(repSpec, createdReviewInfo.Id, reviewer, partialFailures);
                    }
                }
            },
            /*afterOperationDelegate*/ delegate
            {
                if (progressControls != null)
                {
                    progressControls.HideProgress();
                }

                // Only an exception from CreateReview itself lands here; the description and
                // reviewer steps catch their own exceptions inside the Try methods.
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);

                    return;
                }

                // Without a launcher nothing further happens: views are not refreshed and partial
                // failures are not shown.
                if (openCodeReviewWindow == null)
                    return;

                if (createdReviewInfo == null)
                    return;

                openCodeReviewWindow.Show(
                    wkInfo,
                    repSpec,
                    createdReviewInfo,
                    data.SourceBranch,
                    IsCurrentUserAReviewer(repSpec.Server, data.Reviewers));

                // These refreshes run only after the window is shown, so the new request appears
                // in the merge request, branch and branch explorer views.
                workspaceWindow.RefreshView(ViewType.MergeRequestsView);
                workspaceWindow.RefreshView(ViewType.BranchesView);
                workspaceWindow.RefreshView(ViewType.BranchExplorerView);

                // Example: if two reviewers fail, the warning joins their two messages with ", ".
                // Without progress controls the failures are only logged.
                if (partialFailures.Count > 0 && progressControls != null)
                {
                    progressControls.ShowWarning(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.MergeRequestCreatedWithPartialFailure,
                            string.Join(", ", partialFailures)));
                }
            });
        }

        /// <summary>
        /// Posts the description as a timeline comment on the review with the given id. On any
        /// exception it logs the message and stack trace and appends a localized failure entry
        /// instead of rethrowing.
        /// </summary>
        static void TryAddDescription(
            RepositorySpec repSpec,
            long reviewId,
            string description,
            List<string> partialFailures)
        {
            try
            {
                CodeReviewCommentInfo descriptionComment =
                    NewCodeReviewComment.CreateTimelineComment(
                        TimelineCommentSpec.BuildDescriptionComment(description));

                Plastic.API.CreateComment(repSpec, reviewId, descriptionComment);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Failed to add description to merge request {0}: {1}",
                    reviewId,
                    ex.Message);

                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);

                partialFailures.Add(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeRequestPartialFailureDescription));
            }
        }

        /// <summary>
        /// Compares each reviewer with the current user's identity on the given server, as reported
        /// by the connection. It returns false for a null list or when no reviewer matches.
        /// </summary>
        static bool IsCurrentUserAReviewer(string server, List<SEID> reviewers)
        {
            if (reviewers == null)
                return false;

            SEID currentUserSeid = CmConnection.Get().GetRemoteSEIDForServer(server);

            foreach (SEID reviewer in reviewers)
            {
                if (reviewer.Equals(currentUserSeid))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one reviewer. On failure it logs the error and records a localized message that
        /// includes the reviewer's Data value, so the warning says which reviewer was not added.
        /// </summary>
        static void TryAddReviewer(
            RepositorySpec repSpec,
            long reviewId,
            SEID reviewer,
            List<string> partialFailures)
        {
            try
            {
                Plastic.API.AddReviewer(repSpec, reviewId, reviewer);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Failed to add reviewer {0} to merge request {1}: {2}",
                    reviewer.Data,
                    reviewId,
                    ex.Message);

                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);

                partialFailures.Add(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeRequestPartialFailureReviewer,
                        reviewer.Data));
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("BranchOperations");
    }
}
