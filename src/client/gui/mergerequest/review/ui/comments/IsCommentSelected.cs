/*
 * Tells whether a comment is the selected one; a selection equal to the placeholder id counts as
 * no selection, even for the placeholder comment itself.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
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
