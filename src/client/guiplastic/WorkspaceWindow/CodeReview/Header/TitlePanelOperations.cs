/*
 * Manages editing of the review title in two modes. Read-only mode shows only the edit button.
 * Edition mode shows save and cancel, with save disabled until the title changes. UpdateTitle
 * sends the panel's title to the server on a background waiter and, on success, returns to
 * read-only mode and refreshes the whole review view. mIsTitleDirty is set by SetTitleDirty and
 * cleared whenever edition mode ends; it decides whether HandleUnsavedTitle asks the user to save,
 * discard or cancel.
 */
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.CodeReview.Header
{
    public class TitlePanelOperations
    {
        public TitlePanelOperations(
            RepositorySpec repSpec,
            long reviewId,
            IRefreshableView codeReviewView,
            ITitlePanel titlePanel,
            IGuiMessage guiMessage)
        {
            mRepSpec = repSpec;
            mReviewId = reviewId;
            mCodeReviewView = codeReviewView;
            mTitlePanel = titlePanel;
            mGuiMessage = guiMessage;
        }

        public void Initialize()
        {
            DisableEditionMode();
        }

        public void UpdateTitle()
        {
            // The title is read on the calling thread, so the background delegate only makes the
            // server call.
            string title = mTitlePanel.GetTitle();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    Plastic.API.EditReviewTitle(mRepSpec, mReviewId, title);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // On error the panel stays editable and the dirty flag is kept, so the user
                    // can retry or discard.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    DisableEditionMode();

                    mCodeReviewView.Refresh();
                });
        }

        public void DiscardChanges()
        {
            mTitlePanel.ResetTitle();
            DisableEditionMode();
        }

        public void SetTitleDirty()
        {
            mIsTitleDirty = true;
            mTitlePanel.EnableSaveButton();
        }

        /// <summary>
        /// Uses the same three-way prompt as the description panel: Neutral sets cancel, Negative
        /// resets the title, and any other answer saves. Nothing is asked when the title is
        /// unchanged.
        /// </summary>
        public void HandleUnsavedTitle(out bool cancel)
        {
            cancel = false;
            if (!mIsTitleDirty)
                return;

            GuiMessageResponseButton response = UserWantsSaveTitle(mGuiMessage);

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

            UpdateTitle();
        }

        public void EnableEditionMode()
        {
            // The arguments are edit, save and cancel visibility. Save is then disabled until
            // SetTitleDirty enables it.
            mTitlePanel.UpdateButtonsVisibility(false, true, true);
            mTitlePanel.DisableSaveButton();
            mTitlePanel.SetTitleEditable();
        }

        void DisableEditionMode()
        {
            // Leaving edition mode always clears the dirty flag, so a later HandleUnsavedTitle
            // asks nothing.
            mIsTitleDirty = false;
            mTitlePanel.UpdateButtonsVisibility(true, false, false);
            mTitlePanel.SetTitleReadOnly();
        }

        static GuiMessageResponseButton UserWantsSaveTitle(IGuiMessage guiMessage)
        {
            return guiMessage.ShowYesNoCancelQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewTitleTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.DirtyCodeReviewTitleQuestion));
        }

        bool mIsTitleDirty;
        readonly RepositorySpec mRepSpec;
        readonly long mReviewId;
        readonly IRefreshableView mCodeReviewView;
        readonly ITitlePanel mTitlePanel;
        readonly IGuiMessage mGuiMessage;

        public interface ITitlePanel
        {
            string GetTitle();
            void ResetTitle();
            void SetTitleEditable();
            void SetTitleReadOnly();
            void UpdateButtonsVisibility(
                bool isEditButtonVisible, bool isSaveButtonVisible, bool isCancelButtonVisible);
            void EnableSaveButton();
            void DisableSaveButton();
        }
    }
}
