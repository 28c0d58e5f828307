// Stand-in for TimelineCommentSpec of the client core (Codice.CM.Common): the text of the timeline comments a review
// keeps (description, title renames, requested reviewers, review and merge-request status changes, hidden branch,
// destination changes), built and read back. A comment starts with its tag: "[description]text",
// "[status-reviewed]text", "[requested-review-from:seid]text", "[merge-request-status:Open>Closed:-1]", ...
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
            return GetStatusTag(status) + comment;
        }

        public static string BuildRenamedTitleComment(string oldTitle, string newTitle)
        {
            return Tag(RENAMED_TITLE, string.Empty) + oldTitle + "\n" + newTitle;
        }

        public static string BuildRequestedReviewFromComment(string seidData)
        {
            return Tag(REQUESTED_REVIEW, seidData);
        }

        public static string BuildRemovedRequestedReviewFromComment(string seidData)
        {
            return Tag(REMOVED_REVIEW, seidData);
        }

        public static string BuildMergeRequestStatusComment(
            MergeRequestStatus oldStatus, MergeRequestStatus newStatus, long mergeChangesetId)
        {
            return Tag(MERGE_REQUEST_STATUS, oldStatus + ">" + newStatus + ":" + mergeChangesetId);
        }

        public static string BuildChangedMergeRequestDestinationComment(long previousBranchId, long branchId)
        {
            return Tag(CHANGED_DESTINATION, previousBranchId + ">" + branchId);
        }

        public static bool IsDescription(string comment)
        {
            return Is(comment, DESCRIPTION);
        }

        public static bool IsRenamedTitle(string comment)
        {
            return HasTag(comment, RENAMED_TITLE);
        }

        public static bool IsRequestedReviewFrom(string comment)
        {
            return HasTag(comment, REQUESTED_REVIEW);
        }

        public static bool IsReRequestedReviewFrom(string comment)
        {
            return HasTag(comment, REREQUESTED_REVIEW);
        }

        public static bool IsRemovedRequestedReviewFrom(string comment)
        {
            return HasTag(comment, REMOVED_REVIEW);
        }

        public static bool IsHiddenMergeRequestBranch(string comment)
        {
            return HasTag(comment, HIDDEN_BRANCH);
        }

        public static bool IsUnhiddenMergeRequestBranch(string comment)
        {
            return HasTag(comment, UNHIDDEN_BRANCH);
        }

        public static bool IsChangedMergeRequestDestination(string comment)
        {
            return HasTag(comment, CHANGED_DESTINATION);
        }

        public static bool IsReviewStatusUnderReview(string comment)
        {
            return Is(comment, GetStatusTag(CodeReviewStatus.UnderReview));
        }

        public static bool IsReviewStatusReworkRequired(string comment)
        {
            return Is(comment, GetStatusTag(CodeReviewStatus.ReworkRequired));
        }

        public static bool IsReviewStatusReviewed(string comment)
        {
            return Is(comment, GetStatusTag(CodeReviewStatus.Reviewed));
        }

        public static bool IsMergeRequestStatusDraftToOpen(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Draft, MergeRequestStatus.Open);
        }

        public static bool IsMergeRequestStatusDraftToClosed(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Draft, MergeRequestStatus.Closed);
        }

        public static bool IsMergeRequestStatusOpenToDraft(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Draft);
        }

        public static bool IsMergeRequestStatusOpenToClosed(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Closed);
        }

        public static bool IsMergeRequestStatusOpenToMerged(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Open, MergeRequestStatus.Merged);
        }

        public static bool IsMergeRequestStatusClosedToOpen(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Closed, MergeRequestStatus.Open);
        }

        public static bool IsMergeRequestStatusMergedToOpen(string comment)
        {
            return IsChange(comment, MergeRequestStatus.Merged, MergeRequestStatus.Open);
        }

        public static string GetDescriptionData(string comment)
        {
            return comment.Substring(DESCRIPTION.Length);
        }

        public static string GetReviewStatusUnderReviewData(string comment)
        {
            return GetText(comment);
        }

        public static string GetReviewStatusReworkRequiredData(string comment)
        {
            return GetText(comment);
        }

        public static string GetReviewStatusReviewedData(string comment)
        {
            return GetText(comment);
        }

        public static string GetRequestedReviewFromSeidData(string comment)
        {
            return GetTagData(comment);
        }

        public static List<string> GetRequestedReviewListFromSeidData(string comment)
        {
            return new List<string>(GetTagData(comment).Split(';'));
        }

        public static string GetReRequestedReviewFromSeidData(string comment)
        {
            return GetTagData(comment);
        }

        public static string GetRemovedRequestedReviewFromSeidData(string comment)
        {
            return GetTagData(comment);
        }

        public static bool TryGetRenamedTitleCommentData(string comment, out string oldTitle, out string newTitle)
        {
            string[] titles = IsRenamedTitle(comment) ? GetText(comment).Split('\n') : null;
            oldTitle = titles == null ? null : titles[0];
            newTitle = titles == null ? null : titles[1];
            return titles != null;
        }

        public static bool TryGetMergeRequestMergeChangesetIdData(string comment, out long mergeChangesetId)
        {
            mergeChangesetId = -1;
            return HasTag(comment, MERGE_REQUEST_STATUS) &&
                long.TryParse(GetTagData(comment).Split(':')[1], out mergeChangesetId);
        }

        public static bool TryGetHiddenMergeRequestBranchIdData(string comment, out long branchId)
        {
            branchId = -1;
            return HasTag(comment, HIDDEN_BRANCH) && long.TryParse(GetTagData(comment), out branchId);
        }

        public static bool TryGetUnhiddenMergeRequestBranchIdData(string comment, out long branchId)
        {
            branchId = -1;
            return HasTag(comment, UNHIDDEN_BRANCH) && long.TryParse(GetTagData(comment), out branchId);
        }

        public static bool TryGetChangedMergeRequestDestinationData(
            string comment, out long previousBranchId, out long branchId)
        {
            previousBranchId = -1;
            branchId = -1;

            if (!HasTag(comment, CHANGED_DESTINATION))
                return false;

            string[] ids = GetTagData(comment).Split('>');
            return long.TryParse(ids[0], out previousBranchId) && long.TryParse(ids[1], out branchId);
        }

        static string GetStatusTag(CodeReviewStatus status)
        {
            switch (status)
            {
                case CodeReviewStatus.ReworkRequired:
                    return "[status-rework-required]";
                case CodeReviewStatus.UnderReview:
                    return "[status-under-review]";
                case CodeReviewStatus.Reviewed:
                    return "[status-reviewed]";
            }
            return "[status-" + status.ToString().ToLowerInvariant() + "]";
        }

        static bool IsChange(string comment, MergeRequestStatus oldStatus, MergeRequestStatus newStatus)
        {
            return Is(comment, "[" + MERGE_REQUEST_STATUS + ":" + oldStatus + ">" + newStatus + ":");
        }

        static string Tag(string kind, string data)
        {
            return "[" + kind + ":" + data + "]";
        }

        static bool HasTag(string comment, string kind)
        {
            return Is(comment, "[" + kind + ":");
        }

        static string GetTagData(string comment)
        {
            int start = comment.IndexOf(':') + 1;
            return comment.Substring(start, comment.IndexOf(']') - start);
        }

        static string GetText(string comment)
        {
            return comment.Substring(comment.IndexOf(']') + 1);
        }

        static bool Is(string comment, string start)
        {
            return comment != null && comment.StartsWith(start);
        }

        const string DESCRIPTION = "[description]";
        const string RENAMED_TITLE = "renamed-title";
        const string REQUESTED_REVIEW = "requested-review-from";
        const string REREQUESTED_REVIEW = "rerequested-review-from";
        const string REMOVED_REVIEW = "removed-requested-review-from";
        const string MERGE_REQUEST_STATUS = "merge-request-status";
        const string HIDDEN_BRANCH = "hidden-merge-request-branch";
        const string UNHIDDEN_BRANCH = "unhidden-merge-request-branch";
        const string CHANGED_DESTINATION = "changed-merge-request-destination";
    }
}
