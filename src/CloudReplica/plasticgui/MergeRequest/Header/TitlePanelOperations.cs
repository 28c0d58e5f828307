/*
 * Drives editing of a review's title in the header panel and changing a merge request's
 * destination branch. An ITitlePanel view supplies the text and shows the Edit, Save and Cancel
 * buttons. mIsTitleDirty tracks whether the title was changed; SetTitleDirty sets it and
 * DisableEditionMode clears it. Saves run Plastic.API calls through a ThreadWaiter. On success the
 * header review is reloaded and the code review, branches and branch explorer views are refreshed;
 * a failure is displayed and leaves the panel as it was.
 */
using System;
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using PlasticGui.WorkspaceWindow.CodeReview;

namespace PlasticGui.WorkspaceWindow.MergeRequest.Header
{
    public class TitlePanelOperations
    {
        /// <summary>
        /// View side of the title editor. This class calls it to read, reset and lock the title and
        /// to switch the buttons.
        /// </summary>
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

        bool mIsTitleDirty;

        readonly RepositorySpec mRepSpec;
        readonly long mReviewId;
        readonly bool mIsMergeRequest;

        readonly IHeaderPanelOperations mHeaderPanelOperations;
        readonly IWorkspaceWindow mWorkspaceWindow;
        readonly IRefreshableView mCodeReviewView;
        readonly ITitlePanel mTitlePanel;
        readonly IGuiMessage mGuiMessage;

        public TitlePanelOperations(
            RepositorySpec repSpec,
            long reviewId,
            bool isMergeRequest,
            IHeaderPanelOperations headerPanelOperations,
            IRefreshableView codeReviewView,
            IWorkspaceWindow workspaceWindow,
            ITitlePanel titlePanel,
            IGuiMessage guiMessage)
        {
            mRepSpec = repSpec;
            mReviewId = reviewId;
            mIsMergeRequest = isMergeRequest;

            mHeaderPanelOperations = headerPanelOperations;
            mCodeReviewView = codeReviewView;
            mWorkspaceWindow = workspaceWindow;
            mTitlePanel = titlePanel;
            mGuiMessage = guiMessage;
        }

        /// <summary>
        /// Starts in read-only mode with the dirty flag cleared.
        /// </summary>
        public void Initialize()
        {
            DisableEditionMode();
        }

        public void UpdateTitle()
        {
            TrackFeatureUseEvent.For(mRepSpec, mIsMergeRequest ?
                "edit merge request" :
                "edit code review");

            // The title is read before the background call starts, so later typing does not change
            // what is saved.
            string newTitle = mTitlePanel.GetTitle();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            // The first delegate runs the API call; the second runs after it and checks
            // waiter.Exception. On failure the panel stays in edit mode and the title stays dirty,
            // so the user can retry or discard.
            waiter.Execute(
                () =>
                {
                    Plastic.API.EditReviewTitle(
                        mRepSpec, mReviewId, newTitle);
                },
                () =>
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Leaving edit mode clears the dirty flag before the refresh, so
                    // HandleUnsavedTitle no longer prompts.
                    DisableEditionMode();

                    mHeaderPanelOperations.ReloadReview();
                    mCodeReviewView.Refresh();
                    mWorkspaceWindow.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        public void DiscardChanges()
        {
            mTitlePanel.ResetTitle();
            DisableEditionMode();
        }

        /// <summary>
        /// Unlike a title save, this leaves edit mode and the dirty flag untouched, and it is
        /// always tracked as a merge request edit.
        /// </summary>
        public void UpdateMergeDestinationBranch(long newMergeDestinationBranchId)
        {
            TrackFeatureUseEvent.For(mRepSpec, "edit merge request");
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                () =>
                {
                    Plastic.API.EditMergeRequestDestinationBranch(
                        mRepSpec, mReviewId, newMergeDestinationBranchId);
                },
                () =>
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mHeaderPanelOperations.ReloadReview();
                    mCodeReviewView.Refresh();
                    mWorkspaceWindow.RefreshView(ViewType.BranchesView);
                    mWorkspaceWindow.RefreshView(ViewType.BranchExplorerView);
                });
        }

        /// <summary>
        /// Enables Save, which EnableEditionMode had disabled.
        /// </summary>
        public void SetTitleDirty()
        {
            mIsTitleDirty = true;
            mTitlePanel.EnableSaveButton();
        }

        /// <summary>
        /// Asks only when the title is dirty. Cancel sets cancel to true, and No discards the edit.
        /// Any other answer starts UpdateTitle, which returns before the save finishes, so cancel
        /// is false even if the save later fails.
        /// </summary>
        public void HandleUnsavedTitle(out bool cancel)
        {
            cancel = false;
            if (!mIsTitleDirty)
                return;

            GuiMessageResponseButton response = UserWantsSaveTitle(mGuiMessage);
            if (response == GuiMessageResponseButton.Cancel)
            {
                cancel = true;
                return;
            }

            if (response == GuiMessageResponseButton.No)
            {
                DiscardChanges();
                return;
            }

            UpdateTitle();
        }

        /// <summary>
        /// Shows Save and Cancel instead of Edit, with Save disabled until SetTitleDirty. Does not
        /// clear the dirty flag.
        /// </summary>
        public void EnableEditionMode()
        {
            mTitlePanel.UpdateButtonsVisibility(false, true, true);
            mTitlePanel.DisableSaveButton();
            mTitlePanel.SetTitleEditable();
        }

        /// <summary>
        /// Reverses EnableEditionMode and also clears the dirty flag. Used by Initialize, after a
        /// successful title save and on discard.
        /// </summary>
        void DisableEditionMode()
        {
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
    }
}
