/*
 * Reports a match only for a saved comment. When the selection is NewCodeReviewComment.ID, nothing
 * counts as selected.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public static class IsCommentSelected
    {
        public static bool For(long commentId, long selectedCommentId)
        {
            if (selectedCommentId == NewCodeReviewComment.ID)
                return false;

            return commentId == selectedCommentId;
        }
    }
}
