/*
 * Review comment actions: reply to a parent comment at a line with a type, or delete or edit a
 * comment with progress feedback.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface IReviewCommentOperations
    {
        void AddReply(long parentId, CodeReviewCommentType type, int line);
        void Delete(CodeReviewCommentInfo comment, IProgressControls progressControls);
        void Edit(CodeReviewCommentInfo comment, IProgressControls progressControls);
    }
}
