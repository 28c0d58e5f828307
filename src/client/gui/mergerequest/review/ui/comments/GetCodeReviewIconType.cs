using Codice.CM.Common;
using Codice.CM.Client.Differences.CodeReview;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public static class GetCodeReviewIconType
    {
        public static CodeReviewIconType From(CodeReviewCommentType commentType)
        {
            switch (commentType)
            {
                case CodeReviewCommentType.RequestChange:
                    return CodeReviewIconType.ChangeRequest;
                case CodeReviewCommentType.AskQuestion:
                    return CodeReviewIconType.Question;
                case CodeReviewCommentType.Normal:
                    return CodeReviewIconType.Comment;
                case CodeReviewCommentType.RevisionTimelineComment:
                    return CodeReviewIconType.Discard;
                case CodeReviewCommentType.Conversation:
                    return CodeReviewIconType.Approve;
                case CodeReviewCommentType.Consolidate:
                    return CodeReviewIconType.Consolidate;
                default:
                    return CodeReviewIconType.None;
            }
        }
    }
}
