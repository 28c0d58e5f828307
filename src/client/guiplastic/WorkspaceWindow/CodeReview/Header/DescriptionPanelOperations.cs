/*
 * Drives the code review description panel: it chooses between the empty, read-only and editing
 * views, saves the edited text to the server on a background waiter, and asks the user what to do
 * with unsaved edits. mDescriptionComment holds the review's description, or null until one is
 * created. mIsDescriptionDirty is set by AddDescription or EditDescription and cleared only by a
 * successful save or a discard. Initialize must run before the other calls so that the stored
 * comment and the first view are set.
 */
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.CodeReview.Conversation;
using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Comments;

namespace PlasticGui.WorkspaceWindow.CodeReview.Header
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
            IGuiMessage guiMessage,
            RepositorySpec repSpec,
            long reviewId)
        {
            mDescriptionPanel = descriptionPanel;
            mGuiMessage = guiMessage;
            mRepSpec = repSpec;
            mReviewId = reviewId;
        }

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
            // With no stored description the editor gets null here, while AddDescription passes an
            // empty string.
            mDescriptionPanel.ShowAddDescriptionPanel(mDescriptionComment == null ? null :
                mDescriptionComment.GetText());
            mIsDescriptionDirty = true;
        }

        public void UpdateDescription()
        {
            // Buttons stay disabled until the after-operation delegate runs, which re-enables them
            // whether the save succeeded or failed.
            mDescriptionPanel.DisableButtons();

            TrackFeatureUseEvent.For(mRepSpec,
                "add or update code review description");

            // The panel text is read and wrapped with the description marker on the calling
            // thread, before the background work starts.
            string description = TimelineCommentSpec.BuildDescriptionComment(
                mDescriptionPanel.GetDescription());

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The first save creates the comment and reads it back by its new id, so later
                    // saves take the update path with a full CommentInfo.
                    if (mDescriptionComment == null)
                    {
                        long newId = Plastic.API.CreateComment(
                            mRepSpec, mReviewId, NewCodeReviewComment.CreateNewDescriptionComment(description));
                        CodeReviewCommentInfo commentInfo = Plastic.API.GetReviewComment(
                            mRepSpec, mReviewId, newId);

                        mDescriptionComment = BuildConversationComments.FromCommentInfo(
                            mRepSpec, commentInfo);

                        return;
                    }

                    // For an existing description the text is replaced in place and the same info
                    // object is sent as the update.
                    mDescriptionComment.Info.Comment = description;
                    Plastic.API.UpdateComment(
                        mRepSpec, mReviewId, mDescriptionComment.Info);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mDescriptionPanel.EnableButtons();

                    // On failure the dirty flag stays set and the panel is not redrawn, so the
                    // edited text is still pending.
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

        /// <summary>
        /// With no pending edits nothing is asked. Neutral means cancel, and the caller is told to
        /// stop. Negative discards the edits. Any other answer starts UpdateDescription. In both of
        /// the last two cases cancel stays false.
        /// </summary>
        public void HandleUnsavedDescription(out bool cancel)
        {
            cancel = false;
            if (!mIsDescriptionDirty)
                return;

            GuiMessageResponseButton response = UserWantsSaveDescription(mGuiMessage);

            if (response == GuiMessageResponseButton.Neutral)
            {
                cancel = true;
                return;
            }

            if (response == GuiMessageResponseButton.Negative)
            {
                DiscardChanges();
                return;
            }

            UpdateDescription();
        }

        void ShowDescription(ConversationComment description)
        {
            // A missing comment and an empty stored text both show the no-description view.
            if (description == null ||
                string.IsNullOrEmpty(description.Info.Comment))
            {
                mDescriptionPanel.ShowNoDescriptionPanel();
                return;
            }

            mDescriptionPanel.ShowDescriptionPanel(description);
        }

        static GuiMessageResponseButton UserWantsSaveDescription(IGuiMessage guiMessage)
        {
            return guiMessage.ShowYesNoCancelQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewDescriptionTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewDescriptionQuestion));
        }

        bool mIsDescriptionDirty;
        ConversationComment mDescriptionComment;
        readonly long mReviewId;
        readonly RepositorySpec mRepSpec;
        readonly IGuiMessage mGuiMessage;
        readonly IDescriptionPanel mDescriptionPanel;
    }
}
