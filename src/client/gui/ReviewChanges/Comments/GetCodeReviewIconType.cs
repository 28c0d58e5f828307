using Codice.CM.Common;
using Codice.CM.Client.Differences.CodeReview;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class GetCodeReviewIconType
    {
        public static CodeReviewIconType From(CodeReviewCommentType commentType)
        {
            switch (commentType)
            {
                case CodeReviewCommentType.ToDo:
                    return CodeReviewIconType.ToDo;

                case CodeReviewCommentType.Issue:
                    return CodeReviewIconType.Issue;

                case CodeReviewCommentType.Comment:
                    return CodeReviewIconType.Comment;

                case CodeReviewCommentType.StatusChange:
                    return CodeReviewIconType.Status;

                case CodeReviewCommentType.Conversation:
                    return CodeReviewIconType.Conversation;

                case CodeReviewCommentType.Applied:
                    return CodeReviewIconType.Discarded;

                default:
                    return CodeReviewIconType.None;
            }
        }
    }
}
