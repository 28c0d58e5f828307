/*
 * Listener for the review icons bar: can cancel a comment selection change, and handles selection
 * and new-comment clicks by line.
 */
namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface ICodeReviewIconsBarListener
    {
        void BeforeSelectedCommentChanged(out bool cancel);
        void CommentSelected(int line, long commentId);
        void NewCommentClicked(int line);
    }
}
