/*
 * Review changes panel contract: attach the comments view, tell whether an update is needed for a
 * repository and working branch id, and load the comments.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface IReviewChangesPanelOperations
    {
        void SetCommentsView(CommentViewOperations.ICommentsView commentsView);

        bool NeedsToBeUpdated(RepositorySpec repSpec, long workingBrId);

        void LoadComments();
    }
}
