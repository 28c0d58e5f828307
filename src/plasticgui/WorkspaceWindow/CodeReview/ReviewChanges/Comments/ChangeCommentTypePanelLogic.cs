/*
 * Tracks the type chosen for a comment being edited: plain comment, change request or question.
 * For top-level comments only, it asks an injected icon changer to update the icon on the
 * comment's line. SetData must run before either click handler, because the handlers rely on the
 * reply flag and line it stores. Each click sets the type and then sends a notification, which is
 * skipped for replies.
 */
using Codice.CM.Common;
using Codice.CM.Client.Differences.CodeReview;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments
{
    public class ChangeCommentTypePanelLogic
    {
        public interface IChangeCodeReviewIconType
        {
            void Change(int line, CodeReviewIconType type);
        }

        public ChangeCommentTypePanelLogic(IChangeCodeReviewIconType changeIconType)
        {
            mChangeIconType = changeIconType;
        }

        public void SetData(CodeReviewCommentInfo comment)
        {
            // A comment counts as a reply when its parent id is anything other than -1.
            mbIsReply = comment.ParentCommentId != -1;

            mLine = CodeReviewCommentLocationSpec.GetLine(comment);
        }

        public void SetCommentType(CodeReviewCommentType type)
        {
            mCommentType = type;
        }

        public CodeReviewCommentType GetCommentType()
        {
            return mCommentType;
        }

        public void RequestChangeClicked(bool isChecked)
        {
            // Unchecking either toggle reverts to a plain Comment, so the two toggles never
            // combine and the last click decides the type.
            mCommentType = isChecked ? CodeReviewCommentType.RequestChange : CodeReviewCommentType.Comment;

            CommentTypeChanged(mChangeIconType, mbIsReply, mLine, mCommentType);
        }

        public void AskQuestionClicked(bool isChecked)
        {
            mCommentType = isChecked ? CodeReviewCommentType.Question : CodeReviewCommentType.Comment;

            CommentTypeChanged(mChangeIconType, mbIsReply, mLine, mCommentType);
        }

        static void CommentTypeChanged(
            IChangeCodeReviewIconType changeIconType,
            bool isReply,
            int line,
            CodeReviewCommentType commentType)
        {
            // Replies still record the new type in mCommentType, but they never change the line
            // icon.
            if (isReply)
                return;

            changeIconType.Change(line, GetCodeReviewIconType.From(commentType));
        }

        CodeReviewCommentType mCommentType;
        bool mbIsReply;
        int mLine;
        IChangeCodeReviewIconType mChangeIconType;
    }
}
