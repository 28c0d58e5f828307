/*
 * Operations a conversation view calls on review comments. It adds top-level comments and replies
 * with progress feedback and a callback run after success, edits with progress feedback, and
 * deletes.
 */
using System;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface IConversationCommentOperations
    {
        void AddComment(
            string comment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate);

        void AddReplyComment(
            string comment,
            CodeReviewCommentInfo parentComment,
            IProgressControls progressControls,
            Action onSuccessOperationDelegate);

        void Edit(CodeReviewCommentInfo comment, IProgressControls progressControls);

        void Delete(CodeReviewCommentInfo comment);
    }
}
