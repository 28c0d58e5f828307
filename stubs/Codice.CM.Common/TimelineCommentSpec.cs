// Stand-in for TimelineCommentSpec of the client core (Codice.CM.Common): the text of the timeline comments a review
// keeps (description, title renames, requested reviewers, review and merge-request status changes, hidden branch,
// destination changes), built and read back. One comment is "<kind>:<data>".
using System.Collections.Generic;

namespace Codice.CM.Common
{
    public static class TimelineCommentSpec
    {
        public static string BuildDescriptionComment(string description)
        {
            return DESCRIPTION + description;
        }

        public static string BuildStatusComment(CodeReviewStatus status, string comment)
        {
            return STATUS + status + SEPARATOR + comment;
        }

        public static string BuildRenamedTitleComment(string oldTitle, string newTitle)
        {
            return RENAMED_TITLE + oldTitle + SEPARATOR + newTitle;
        }

        public static string BuildRequestedReviewFromComment(string seidData)
        {
            return REQUESTED_REVIEW + seidData;
        }

        public static string BuildRemovedRequestedReviewFromComment(string seidData)
        {
            return REMOVED_REVIEW + seidData;
        }

        public static string BuildMergeRequestStatusComment(
            MergeRequestStatus oldStatus, MergeRequestStatus newStatus, long mergeChangesetId)
        {
            return MERGE_REQUEST_STATUS + oldStatus + SEPARATOR + newStatus + SEPARATOR + mergeChangesetId;
        }

        public static string BuildChangedMergeRequestDestinationComment(long previousBranchId, long branchId)
        {
            return CHANGED_DESTINATION + previousBranchId + SEPARATOR + branchId;
        }

        public static bool IsDescription(string comment) { return Is(comment, DESCRIPTION); }
        public static bool IsRenamedTitle(string comment) { return Is(comment, RENAMED_TITLE); }
        public static bool IsRequestedReviewFrom(string comment) { return Is(comment, REQUESTED_REVIEW); }
        public static bool IsReRequestedReviewFrom(string comment) { return Is(comment, REREQUESTED_REVIEW); }
        public static bool IsRemovedRequestedReviewFrom(string comment) { return Is(comment, REMOVED_REVIEW); }
        public static bool IsHiddenMergeRequestBranch(string comment) { return Is(comment, HIDDEN_BRANCH); }
        public static bool IsUnhiddenMergeRequestBranch(string comment) { return Is(comment, UNHIDDEN_BRANCH); }
        public static bool IsChangedMergeRequestDestination(string comment) { return Is(comment, CHANGED_DESTINATION); }

        public static bool IsReviewStatusUnderReview(string comment) { return IsStatus(comment, CodeReviewStatus.UnderReview); }
        public static bool IsReviewStatusReworkRequired(string comment) { return IsStatus(comment, CodeReviewStatus.ReworkRequired); }
        public static bool IsReviewStatusReviewed(string comment) { return IsStatus(comment, CodeReviewStatus.Reviewed); }

        public static bool IsMergeRequestStatusDraftToOpen(string comment) { return IsChange(comment, MergeRequestStatus.Draft, MergeRequestStatus.Open); }
        public static bool IsMergeRequestStatusDraftToClosed(string comment) { return IsChange(comment, MergeRequestStatus.Draft, MergeRequestStatus.Closed); }
        public static bool IsMergeRequestStatusOpenToDraft(string comment) { return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Draft); }
        public static bool IsMergeRequestStatusOpenToClosed(string comment) { return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Closed); }
        public static bool IsMergeRequestStatusOpenToMerged(string comment) { return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Merged); }
        public static bool IsMergeRequestStatusClosedToOpen(string comment) { return IsChange(comment, MergeRequestStatus.Closed, MergeRequestStatus.Open); }
        public static bool IsMergeRequestStatusMergedToOpen(string comment) { return IsChange(comment, MergeRequestStatus.Merged, MergeRequestStatus.Open); }

        public static string GetDescriptionData(string comment)
        {
            return comment.Substring(DESCRIPTION.Length);
        }

        public static string GetReviewStatusUnderReviewData(string comment) { return GetStatusText(comment); }
        public static string GetReviewStatusReworkRequiredData(string comment) { return GetStatusText(comment); }
        public static string GetReviewStatusReviewedData(string comment) { return GetStatusText(comment); }

        public static List<string> GetRequestedReviewListFromSeidData(string comment)
        {
            return new List<string>(Data(comment, REQUESTED_REVIEW).Split(SEPARATOR));
        }

        public static string GetReRequestedReviewFromSeidData(string comment)
        {
            return Data(comment, REREQUESTED_REVIEW);
        }

        public static string GetRemovedRequestedReviewFromSeidData(string comment)
        {
            return Data(comment, REMOVED_REVIEW);
        }

        public static bool TryGetRenamedTitleCommentData(string comment, out string oldTitle, out string newTitle)
        {
            string[] parts = Is(comment, RENAMED_TITLE) ? Data(comment, RENAMED_TITLE).Split(SEPARATOR) : null;
            oldTitle = parts == null ? null : parts[0];
            newTitle = parts == null ? null : parts[1];
            return parts != null;
        }

        public static bool TryGetMergeRequestMergeChangesetIdData(string comment, out long mergeChangesetId)
        {
            mergeChangesetId = -1;
            return Is(comment, MERGE_REQUEST_STATUS) && long.TryParse(
                Data(comment, MERGE_REQUEST_STATUS).Split(SEPARATOR)[2], out mergeChangesetId);
        }

        public static bool TryGetHiddenMergeRequestBranchIdData(string comment, out long branchId)
        {
            branchId = -1;
            return Is(comment, HIDDEN_BRANCH) && long.TryParse(Data(comment, HIDDEN_BRANCH), out branchId);
        }

        public static bool TryGetUnhiddenMergeRequestBranchIdData(string comment, out long branchId)
        {
            branchId = -1;
            return Is(comment, UNHIDDEN_BRANCH) && long.TryParse(Data(comment, UNHIDDEN_BRANCH), out branchId);
        }

        public static bool TryGetChangedMergeRequestDestinationData(
            string comment, out long previousBranchId, out long branchId)
        {
            previousBranchId = -1;
            branchId = -1;

            if (!Is(comment, CHANGED_DESTINATION))
                return false;

            string[] parts = Data(comment, CHANGED_DESTINATION).Split(SEPARATOR);
            return long.TryParse(parts[0], out previousBranchId) && long.TryParse(parts[1], out branchId);
        }

        static bool IsStatus(string comment, CodeReviewStatus status)
        {
            return Is(comment, STATUS + status + SEPARATOR);
        }

        static string GetStatusText(string comment)
        {
            return comment.Substring(comment.IndexOf(SEPARATOR) + 1);
        }

        static bool IsChange(string comment, MergeRequestStatus oldStatus, MergeRequestStatus newStatus)
        {
            return Is(comment, MERGE_REQUEST_STATUS + oldStatus + SEPARATOR + newStatus + SEPARATOR);
        }

        static bool Is(string comment, string kind)
        {
            return comment != null && comment.StartsWith(kind);
        }

        static string Data(string comment, string kind)
        {
            return comment.Substring(kind.Length);
        }

        const char SEPARATOR = '\n';
        const string DESCRIPTION = "description:";
        const string STATUS = "status:";
        const string RENAMED_TITLE = "renamedtitle:";
        const string REQUESTED_REVIEW = "requestedreviewfrom:";
        const string REREQUESTED_REVIEW = "rerequestedreviewfrom:";
        const string REMOVED_REVIEW = "removedrequestedreviewfrom:";
        const string MERGE_REQUEST_STATUS = "mergerequeststatus:";
        const string HIDDEN_BRANCH = "hiddenbranch:";
        const string UNHIDDEN_BRANCH = "unhiddenbranch:";
        const string CHANGED_DESTINATION = "changeddestination:";
    }
}
