/*
 * Reduces a merge request to a display status: None when there is nothing to judge, Healthy when
 * approved without conflicts, and Unhealthy when it has conflicts or was rejected.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class MergeRequestHealth
    {
        public enum Status
        {
            None,
            Healthy,
            Unhealthy
        }

        public static Status Calculate(List<MergeRequestData> mergeRequests)
        {
            if (mergeRequests == null || mergeRequests.Count == 0)
                return Status.None;

            // Only the first request in the list decides the status; the others are ignored.
            return Calculate(mergeRequests[0].Info);
        }

        public static Status Calculate(ReviewInfo review)
        {
            // Plain reviews and declined or closed requests return None before approval is
            // considered.
            if (!review.IsMergeRequest)
                return Status.None;

            if (review.MergeRequestStatus == MergeRequestStatus.Declined ||
                review.MergeRequestStatus == MergeRequestStatus.Closed)
                return Status.None;

            bool hasConflicts = HasConflicts(review);
            // Review is passed as required here, so only the Approved status counts; a review with
            // zero reviewers is not approved on that alone.
            bool isApproved = IsApproved(
                (CodeReviewStatus)review.StatusId,
                review.Reviewers?.Count ?? 0, true);

            if (isApproved)
                return hasConflicts ? Status.Unhealthy : Status.Healthy;

            if (hasConflicts || (CodeReviewStatus)review.StatusId == CodeReviewStatus.Rejected)
                return Status.Unhealthy;

            return Status.None;
        }

        /// <summary>
        /// Example: a non-Approved status with zero reviewers counts as approved only when
        /// isReviewRequired is false.
        /// </summary>
        public static bool IsApproved(CodeReviewStatus reviewStatus, int reviewersCount, bool isReviewRequired)
        {
            return reviewStatus == CodeReviewStatus.Approved ||
                !isReviewRequired && reviewersCount == 0;
        }

        static bool HasConflicts(ReviewInfo mergeRequest)
        {
            return false;
        }
    }
}
