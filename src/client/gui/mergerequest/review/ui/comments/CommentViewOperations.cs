/*
 * Drives the state of a single comment in the code review panel: whether it is read-only or being
 * edited, which buttons show, what they say and what each does. The constructor works out
 * ownership, whether the comment is an unsaved placeholder and whether it is an open change
 * request; Initialize then picks the starting mode. Button handlers work through ICommentView for
 * this comment, ICommentsView for the surrounding list and IReviewCommentOperations for adding,
 * editing and deleting. The dirty-text and new-comment flags are shared across handlers, and both
 * are cleared whenever the comment returns to read-only mode.
 */
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments
{
    public class CommentViewOperations
    {
        public const int MIN_TEXTBOX_HEIGHT_FOR_EDITION = 215;

        /// <summary>
        /// Set by SetTextDirty once the user types; cleared only by ChangeToReadOnlyMode.
        /// </summary>
        bool mbIsTextDirty = false;
        /// <summary>
        /// Whether the comment already has replies; an owner may delete it only when it has none.
        /// </summary>
        bool mbHasReply;
        /// <summary>
        /// Fixed in the constructor; shows the Discard button in read-only mode.
        /// </summary>
        bool mbIsPendingChange;
        /// <summary>
        /// True while the comment has the placeholder id NewCodeReviewComment.ID and has not yet
        /// left edition mode.
        /// </summary>
        bool mbIsNewComment;

        readonly string mServer;
        readonly IGuiMessage mGuiMessage;
        readonly IProgressControls mProgressControls;
        readonly IReviewCommentOperations mOperations;
        readonly ChangeCommentTypePanelLogic.IChangeCodeReviewIconType mChangeIconType;
        readonly ICommentView mCommentView;
        readonly ICommentsView mCommentsView;
        /// <summary>
        /// The comment this instance manages; SaveReply writes the edited text and type into its
        /// Comment object.
        /// </summary>
        readonly CodeReviewCommentIndented mComment;

        public long CommentId { get { return mComment.Comment.Id; } }

        public CommentViewOperations(
            ICommentsView commentsView,
            ICommentView commentView,
            IReviewCommentOperations operations,
            ChangeCommentTypePanelLogic.IChangeCodeReviewIconType changeIconType,
            IGuiMessage guiMessage,
            IProgressControls progressControls,
            CodeReviewCommentIndented comment,
            bool bHasReply,
            bool bHasDiscardedReply,
            SEID currentSeid,
            string server)
        {
            mCommentsView = commentsView;
            mCommentView = commentView;
            mOperations = operations;
            mChangeIconType = changeIconType;
            mGuiMessage = guiMessage;
            mProgressControls = progressControls;
            mComment = comment;
            mbHasReply = bHasReply;
            mServer = server;

            // A comment with no owner is treated as not owned by the current user.
            bool isOwner = comment.Comment.Owner != null &&
                comment.Comment.Owner.Equals(currentSeid);

            mbIsNewComment = comment.Comment.Id == NewCodeReviewComment.ID;

            mbIsPendingChange = IsPendingChange(comment.Comment, isOwner, bHasDiscardedReply);

            Initialize(mbIsNewComment, isOwner, bHasReply);
        }

        /// <summary>
        /// Called before the user leaves the comment. If the text is clean, an edited comment just
        /// drops back to read-only. If the text is dirty, the user is asked Yes/No/Cancel: Cancel
        /// sets cancel so the caller stays put, No restores the stored text and Yes saves. Saving
        /// empty text does nothing, and cancel stays false in that case.
        /// </summary>
        public void HandleUnsavedComment(out bool cancel)
        {
            cancel = false;

            if (!mbIsTextDirty)
            {
                if (mCommentView.IsTextViewEditable())
                    ChangeToReadOnlyMode(true, mbHasReply);

                return;
            }

            GuiMessageResponseButton response = UserWantsSaveComment(mGuiMessage);

            if (response == GuiMessageResponseButton.Cancel)
            {
                cancel = true;
                return;
            }

            if (response == GuiMessageResponseButton.No)
            {
                DiscardChanges(mCommentView, mChangeIconType);
                return;
            }

            SaveReply(mComment.Comment, mProgressControls, mCommentView, mOperations);
        }

        public void SetTextDirty()
        {
            mbIsTextDirty = true;
        }

        /// <summary>
        /// Keeps the submit button's label in step with the type chosen in the selector.
        /// </summary>
        public void CommentTypeChanged(CodeReviewCommentType type)
        {
            mCommentView.SetReplySaveButtonText(
                GetReplyButtonTextForEdition(type, mbIsNewComment));
        }

        public void DeleteButtonClick()
        {
            // Buttons of other comments are re-enabled first, on every path below.
            mCommentsView.UpdateCommentsButtonsStatus(true);

            // An untouched new comment is removed without asking.
            if (mbIsNewComment && !mbIsTextDirty)
            {
                DeleteCommentWithoutConfirmation(
                    mComment.Comment, mProgressControls, mOperations);
                return;
            }

            // A new comment with typed text, or an existing comment in read-only mode, is deleted
            // after confirmation. An existing comment being edited shows this button as Cancel, so
            // here it cancels instead.
            if (mbIsNewComment || !mCommentView.IsTextViewEditable())
            {
                DeleteComment(
                    mComment.Comment, mProgressControls, mOperations, mGuiMessage);
                return;
            }

            CancelChanges(mCommentView, mGuiMessage);
        }

        public void ReplyButtonClick()
        {
            // In edition mode this button is Save or Submit; in read-only mode it starts an empty
            // Comment reply.
            if (mCommentView.IsTextViewEditable())
            {
                SaveReply(mComment.Comment, mProgressControls, mCommentView, mOperations);
                return;
            }

            AddEmptyReply(
                mComment.Comment, CodeReviewCommentType.Comment, mOperations);
        }

        public void EditButtonClick()
        {
            bool cancel;
            // The list view may veto the switch; when it sets cancel, nothing changes.
            mCommentsView.BeforeChangeToEditionMode(out cancel);
            if (cancel)
                return;

            ChangeToEditionMode(false);

            mCommentsView.EnsureVisible(mComment.Comment.Id);
            mCommentsView.FocusTextView(mComment.Comment.Id);
            // Other comments' buttons stay disabled while this one is edited, until a save or
            // delete re-enables them.
            mCommentsView.UpdateCommentsButtonsStatus(false);
        }

        public void DiscardButtonClick()
        {
            // Discarding is recorded as an empty reply of type Discarded, which the user then
            // fills in and submits.
            AddEmptyReply(
                mComment.Comment, CodeReviewCommentType.Discarded, mOperations);
        }

        public void AddEmptyReply(
            CodeReviewCommentInfo comment,
            CodeReviewCommentType type,
            IReviewCommentOperations operations)
        {
            // The reply is anchored to the same line as its parent.
            operations.AddReply(
                comment.Id, type, CodeReviewCommentLocationSpec.GetLine(comment));

            // A freshly added reply carries the placeholder id, so the view scrolls to it and
            // focuses it by that id.
            mCommentsView.EnsureVisible(NewCodeReviewComment.ID);
            mCommentsView.FocusTextView(NewCodeReviewComment.ID);
            mCommentsView.UpdateCommentsButtonsStatus(false);
        }

        public void SaveReply(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls,
            ICommentView commentView,
            IReviewCommentOperations operations)
        {
            string text = commentView.GetText();
            // Empty text saves nothing and leaves the other comments' buttons disabled.
            if (string.IsNullOrEmpty(text))
                return;

            comment.Comment = text;

            // Only a new comment takes its type from the selector. A Discarded reply keeps its
            // type, and an existing comment keeps the type it was saved with.
            if (comment.Id == NewCodeReviewComment.ID &&
                comment.Type != CodeReviewCommentType.Discarded)
                comment.Type = commentView.GetCommentType();

            operations.Edit(comment, progressControls);

            mCommentsView.UpdateCommentsButtonsStatus(true);
        }

        public void CancelChanges(ICommentView commentView, IGuiMessage guiMessage)
        {
            if (mbIsTextDirty)
            {
                // Only dirty text needs confirmation; declining keeps the comment in edition mode.
                if (!guiMessage.ShowQuestion(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiscardUnsavedChangesTitle),
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiscardUnsavedChangesQuestion),
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.DiscardButton)))
                {
                    return;
                }
            }

            DiscardChanges(commentView, mChangeIconType);
        }

        /// <summary>
        /// Returns the three labels a new comment's submit button can show, in the order request
        /// change, question, comment.
        /// </summary>
        public static string[] GetReplyButtonTextsForNewComment()
        {
            return new[]
            {
                GetReplyButtonTextForEdition(CodeReviewCommentType.RequestChange, true),
                GetReplyButtonTextForEdition(CodeReviewCommentType.Question, true),
                GetReplyButtonTextForEdition(CodeReviewCommentType.Comment, true)
            };
        }

        public static void DeleteComment(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls,
            IReviewCommentOperations operations,
            IGuiMessage guiMessage)
        {
            // Nothing is deleted unless the user confirms.
            if (!guiMessage.ShowQuestion(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteDialogTitlePlural),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteCommentQuestion),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DeleteButton)))
            {
                return;
            }

            DeleteCommentWithoutConfirmation(comment, progressControls, operations);
        }

        public static void DeleteCommentWithoutConfirmation(
            CodeReviewCommentInfo comment,
            IProgressControls progressControls,
            IReviewCommentOperations operations)
        {
            operations.Delete(comment, progressControls);
        }

        void Initialize(bool isNewComment, bool isOwner, bool bHasReply)
        {
            // A new top-level comment (parent id -1) starts as a change request, while a new reply
            // starts with the type it was created with. Existing comments open read-only and then
            // load the owner's user name.
            if (isNewComment)
            {
                ChangeToEditionMode(mComment.Comment.ParentCommentId == -1);
                return;
            }

            ChangeToReadOnlyMode(isOwner, bHasReply);

            UpdateOwnerUserName();
        }

        void ChangeToReadOnlyMode(bool isOwner, bool bHasReply)
        {
            mbIsNewComment = false;
            mbIsTextDirty = false;

            mCommentView.SetTextViewReadOnly();
            mCommentView.HideCommentType();
            mCommentView.ShowHeaderLabels();
            // Edit shows for the owner, Delete for an owner with no replies and Discard for an
            // open change request. The last two arguments label the Delete and Reply buttons.
            mCommentView.UpdateButtons(
                isOwner, isOwner && !bHasReply, mbIsPendingChange,
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteButton),
                PlasticLocalization.GetString(PlasticLocalization.Name.ReplyButton));
        }

        void ChangeToEditionMode(bool isNewComment)
        {
            mCommentView.SetTextViewEditable();

            // The parameter only chooses the starting type; the header and the button label follow
            // mbIsNewComment.
            CodeReviewCommentType type = isNewComment ?
                CodeReviewCommentType.RequestChange : mComment.Comment.Type;

            UpdateHeaderForEditionMode(mCommentView, type, mbIsNewComment);

            // In edition mode, Edit and Discard are hidden and the Delete slot becomes Cancel.
            mCommentView.UpdateButtons(
                false, true, false,
                PlasticLocalization.GetString(PlasticLocalization.Name.CancelButton),
                GetReplyButtonTextForEdition(type, mbIsNewComment));
        }

        void UpdateOwnerUserName()
        {
            string userName = null;

            // The first delegate fetches the owner's name from the server. The completion delegate
            // checks waiter.Exception and either displays it or sets the owner label.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
                delegate
                {
                    userName = Plastic.API.GetUserName(mServer, mComment.Comment.Owner);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mCommentView.SetOwner(userName);
                });
        }

        void DiscardChanges(
            ICommentView commentView,
            ChangeCommentTypePanelLogic.IChangeCodeReviewIconType changeIconType)
        {
            // Restores the saved text and sets the line's icon back to the saved type.
            commentView.SetText(mComment.Comment.Comment);

            changeIconType.Change(
                CodeReviewCommentLocationSpec.GetLine(mComment.Comment),
                GetCodeReviewIconType.From(mComment.Comment.Type));

            ChangeToReadOnlyMode(true, mbHasReply);
        }

        static void UpdateHeaderForEditionMode(
            ICommentView commentView, CodeReviewCommentType type, bool isNewComment)
        {
            // An existing comment being edited keeps its header and cannot change type. A new one
            // hides the header and shows the type selector, except for a Discarded reply.
            if (!isNewComment)
            {
                commentView.ShowHeaderLabels();
                commentView.HideCommentType();
                return;
            }

            commentView.HideHeaderLabels();
            if (type == CodeReviewCommentType.Discarded)
            {
                commentView.HideCommentType();
                return;
            }
            commentView.ShowCommentType(type);
        }

        static string GetReplyButtonTextForEdition(
            CodeReviewCommentType type, bool isNewComment)
        {
            // Discarded takes precedence, so even a new Discarded reply gets the Discard label.
            // Any other existing comment gets Save, and a new Comment, or any unlisted type, gets
            // the plain Comment label.
            if (type == CodeReviewCommentType.Discarded)
            {
                return PlasticLocalization.GetString(PlasticLocalization.Name.DiscardButton);
            }

            if (!isNewComment)
            {
                return PlasticLocalization.GetString(PlasticLocalization.Name.SaveButton);
            }

            switch (type)
            {
                case CodeReviewCommentType.RequestChange:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.RequestChangeSubmitButton);
                case CodeReviewCommentType.Question:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.AskQuestionSubmitButton);
            }

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.CommentButton);
        }

        static GuiMessageResponseButton UserWantsSaveComment(IGuiMessage guiMessage)
        {
            return guiMessage.ShowYesNoCancelQuestion(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DirtyReviewCommentTitle),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.DirtyReviewCommentQuestion));
        }

        /// <summary>
        /// A comment counts as an open change request only when all of these hold: its type is
        /// RequestChange, AppliedInChangesetId is still the placeholder -1, the current user is not
        /// the owner and there is no Discarded reply. For example, someone else's unapplied change
        /// request with no discard shows the Discard button.
        /// </summary>
        static bool IsPendingChange(
            CodeReviewCommentInfo comment, bool bIsOwner, bool bHasDiscardedReply)
        {
            if (comment.Type != CodeReviewCommentType.RequestChange)
                return false;

            if (comment.AppliedInChangesetId != NewCodeReviewComment.ID)
                return false;

            if (bIsOwner)
                return false;

            return !bHasDiscardedReply;
        }

        /// <summary>
        /// The view of the one comment that this class drives.
        /// </summary>
        public interface ICommentView
        {
            bool IsTextViewEditable();

            string GetText();

            CodeReviewCommentType GetCommentType();

            void SetTextViewEditable();
            void SetTextViewReadOnly();

            void SetText(string text);

            void UpdateButtons(
                bool isEditButtonVisible,
                bool isDeleteButtonVisible,
                bool isDiscardButtonVisible,
                string deleteCancelButtonText,
                string replySaveButtonText);

            void SetReplySaveButtonText(string text);

            void ShowCommentType(CodeReviewCommentType type);
            void HideCommentType();

            void ShowHeaderLabels();
            void HideHeaderLabels();

            void SetOwner(string userName);

            void DisableCommentButtons();
            void EnableCommentButtons();
        }

        /// <summary>
        /// The list view holding all comments, used for scrolling, focus and enabling other
        /// comments' buttons.
        /// </summary>
        public interface ICommentsView
        {
            void EnsureVisible(long commentId);
            void FocusTextView(long commentId);

            void BeforeChangeToEditionMode(out bool cancel);

            void UpdateCommentsButtonsStatus(bool enabled);
        }
    }
}
