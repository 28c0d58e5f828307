/*
 * Tracks the type chosen for one code review comment and, when the user picks a new type, updates
 * that line's icon and notifies a selector. SetData must run before CommentTypeSelected so the
 * reply flag and line are known. Replies never change the icon; only top-level comments do.
 */
using Codice.CM.Client.Differences.CodeReview;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public class ChangeCommentTypePanelLogic
    {
        public interface IChangeCodeReviewIconType
        {
            void Change(
                int line,
                CodeReviewIconType type);
        }

        public interface ICommentTypeSelector
        {
            void CommentTypeChanged(CodeReviewCommentType type);
        }

        public ChangeCommentTypePanelLogic(
            IChangeCodeReviewIconType changeIconType,
            ICommentTypeSelector commentTypeSelector)
        {
            mChangeIconType = changeIconType;
            mCommentTypeSelector = commentTypeSelector;
        }

        public void SetData(CodeReviewCommentInfo comment)
        {
            // Any parent id other than -1 marks the comment as a reply, which later suppresses
            // icon updates.
            mbIsReply = comment.ParentCommentId != -1;
            mLine = CodeReviewCommentLocationSpec.GetLine(comment);
        }

        /// <summary>
        /// Stores the type without side effects, unlike CommentTypeSelected, so it can preset a
        /// value without touching the icon or the selector.
        /// </summary>
        public void SetCommentType(CodeReviewCommentType type)
        {
            mCommentType = type;
        }

        public CodeReviewCommentType GetCommentType()
        {
            return mCommentType;
        }

        public void CommentTypeSelected(CodeReviewCommentType type)
        {
            mCommentType = type;
            // The icon changes before the selector hears of the new type, and both use the stored
            // value.
            UpdateCodeReviewIcon(mChangeIconType, mbIsReply, mLine, mCommentType);

            mCommentTypeSelector.CommentTypeChanged(mCommentType);
        }

        static void UpdateCodeReviewIcon(
            IChangeCodeReviewIconType changeIconType,
            bool isReply,
            int line,
            CodeReviewCommentType commentType)
        {
            // Replies leave the line's icon alone, so only the top-level comment's type decides
            // it.
            if (isReply)
                return;

            changeIconType.Change(line,
                GetCodeReviewIconType.From(commentType));
        }

        CodeReviewCommentType mCommentType;

        int mLine;
        bool mbIsReply = false;

        IChangeCodeReviewIconType mChangeIconType;
        ICommentTypeSelector mCommentTypeSelector;
    }
}
