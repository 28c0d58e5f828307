/*
 * Drives the description panel of a code review: showing the current description, switching to
 * edit mode, saving to the server and handling unsaved edits. mDescriptionComment holds the
 * description comment, or null when the review has none. mIsDescriptionDirty is set on entering
 * add or edit mode and cleared only after a successful save or a discard. UpdateDescription
 * creates the comment when none exists, or rewrites and updates the existing one, then redisplays
 * it. HandleUnsavedDescription lets a caller ask the user what to do before leaving with unsaved
 * edits.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Conversation
{
    public class DescriptionPanelOperations
    {
        public interface IDescriptionPanel
        {
            string GetDescription();
            void ShowNoDescriptionPanel();
            void ShowDescriptionPanel(ConversationComment description);
            void ShowAddDescriptionPanel(string description);
            void EnableButtons();
            void DisableButtons();
        }

        public DescriptionPanelOperations(
            IDescriptionPanel descriptionPanel,
            GuiMessage.IGuiMessage guiMessage,
            RepositorySpec repSpec,
            long reviewId)
        {
            mDescriptionPanel = descriptionPanel;
            mGuiMessage = guiMessage;
            mRepSpec = repSpec;
            mReviewId = reviewId;
        }

        /// <summary>
        /// Must be called before editing, so EditDescription and UpdateDescription know whether a
        /// description comment already exists.
        /// </summary>
        public void Initialize(ConversationComment description)
        {
            mDescriptionComment = description;
            ShowDescription(description);
        }

        public void AddDescription()
        {
            mDescriptionPanel.ShowAddDescriptionPanel(string.Empty);
            mIsDescriptionDirty = true;
        }

        public void EditDescription()
        {
            // With no existing comment the editor receives null, not the empty string that
            // AddDescription passes.
            mDescriptionPanel.ShowAddDescriptionPanel(
                mDescriptionComment == null ? null : mDescriptionComment.GetText());

            mIsDescriptionDirty = true;
        }

        public void UpdateDescription()
        {
            // Buttons stay disabled until the after-operation delegate runs, so a second save
            // cannot start in the meantime.
            mDescriptionPanel.DisableButtons();

            TrackFeatureUseEvent.For(mRepSpec, "add or update code review description");

            string description = TimelineCommentSpec.BuildDescriptionComment(
                mDescriptionPanel.GetDescription());

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    if (mDescriptionComment == null)
                    {
                        long commentId = Plastic.API.CreateComment(
                            mRepSpec, mReviewId, NewCodeReviewComment.CreateTimelineComment(description));

                        // The new comment is read back from the server by its id and kept, so
                        // later saves take the update path instead of creating another comment.
                        mDescriptionComment = BuildConversationComments.FromCommentInfo(
                            mRepSpec,
                            Plastic.API.GetReviewComment(mRepSpec, mReviewId, commentId));

                        return;
                    }

                    ((RepObjectInfo)mDescriptionComment.Info).Comment = description;

                    Plastic.API.UpdateComment(
                        mRepSpec, mReviewId, mDescriptionComment.Info);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mDescriptionPanel.EnableButtons();

                    // On failure the dirty flag stays set, so HandleUnsavedDescription will still
                    // prompt.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    ShowDescription(mDescriptionComment);
                    mIsDescriptionDirty = false;
                });
        }

        public void DiscardChanges()
        {
            ShowDescription(mDescriptionComment);
            mIsDescriptionDirty = false;
        }

        public void HandleUnsavedDescription(out bool cancel)
        {
            cancel = false;

            if (!mIsDescriptionDirty)
                return;

            // Example: Cancel sets cancel to true, No discards the edit, and any other answer
            // saves.
            GuiMessage.GuiMessageResponseButton answer = UserWantsSaveDescription(mGuiMessage);

            if (answer == GuiMessage.GuiMessageResponseButton.Cancel)
            {
                cancel = true;
                return;
            }

            if (answer == GuiMessage.GuiMessageResponseButton.No)
            {
                DiscardChanges();
                return;
            }

            // The save runs in the background, so cancel stays false and the caller carries on
            // before the save finishes.
            UpdateDescription();
        }

        void ShowDescription(ConversationComment description)
        {
            // A comment whose text is null or empty shows as no description, the same as having no
            // comment.
            if (description == null || string.IsNullOrEmpty(((RepObjectInfo)description.Info).Comment))
            {
                mDescriptionPanel.ShowNoDescriptionPanel();
                return;
            }

            mDescriptionPanel.ShowDescriptionPanel(description);
        }

        static GuiMessage.GuiMessageResponseButton UserWantsSaveDescription(GuiMessage.IGuiMessage guiMessage)
        {
            return guiMessage.ShowYesNoCancelQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewDescriptionTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewDescriptionQuestion));
        }

        bool mIsDescriptionDirty;
        readonly long mReviewId;
        readonly GuiMessage.IGuiMessage mGuiMessage;
        readonly RepositorySpec mRepSpec;
        readonly IDescriptionPanel mDescriptionPanel;
        ConversationComment mDescriptionComment;
    }
}
