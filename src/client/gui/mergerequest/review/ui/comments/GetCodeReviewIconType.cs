/*
 * Maps a comment type to the icon drawn beside its line, one icon type per comment type.
 */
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
                case CodeReviewCommentType.Question:
                    return CodeReviewIconType.Question;
                case CodeReviewCommentType.Comment:
                    return CodeReviewIconType.Comment;
                case CodeReviewCommentType.Discarded:
                    return CodeReviewIconType.Discard;
                // Conversation comments use the Approve icon, and status-change comments use the
                // Consolidate icon.
                case CodeReviewCommentType.Conversation:
                    return CodeReviewIconType.Approve;
                case CodeReviewCommentType.StatusChange:
                    return CodeReviewIconType.Consolidate;
                // Types not listed get no icon.
                default:
                    return CodeReviewIconType.None;
            }
        }
    }
}
