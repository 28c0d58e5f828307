/*
 * Operations behind a merge request conversation panel: adding comments and replies, editing and
 * deleting comments, moving the request to closed, draft, open or reopened with a comment, and
 * unhiding the branch. Most take progress controls plus a success delegate, while Delete and
 * UnhideBranch take neither.
 */
using System;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface IConversationDetailsPanelOperations
    {
        void AddComment(string comment, IProgressControls progressControls, Action onSuccessOperationDelegate);
        void AddReplyComment(
            string comment,
            CodeReviewCommentInfo parentComment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate);
        void Edit(CodeReviewCommentInfo comment, IProgressControls progressControls);
        void Delete(CodeReviewCommentInfo comment);
        void CloseMergeRequest(string comment, IProgressControls progressControls, Action onSuccessOperationDelegate);
        void ConvertToDraft(string comment, IProgressControls progressControls, Action onSuccessOperationDelegate);
        void MarkAsOpen(string comment, IProgressControls progressControls, Action onSuccessOperationDelegate);
        void ReopenMergeRequest(string comment, IProgressControls progressControls, Action onSuccessOperationDelegate);
        void UnhideBranch();
    }
}
