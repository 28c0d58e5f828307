/*
 * Moves the code review UI to a given comment or applied changeset. In a branch review, a comment
 * with a changeset id goes to the changeset-by-changeset tab. If the entire-branch tab is not
 * selected, it switches to that tab and continues in its callback. Otherwise the commented
 * revision is looked up in the items tree. If that revision is no longer in the tree, the item is
 * selected instead, and the newer-revisions panel opens when the selected entry shows another
 * revision. When the target entry is not the one displayed, the line and comment id are stored in
 * the shared CodeReviewState before the entry or tab changes.
 */
using System;

using static Codice.Client.Common.GuiMessage;
using Codice.CM.Common;
using PlasticGui.Diff;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges
{
    public partial class Navigate : INavigate
    {
        public interface ICodeReviewWindow
        {
            void SelectCommentOnTextBoxAtLine(
                DiffViewEntry entry, int line, long commentId);

            void ShowRevisionNavigation();

            void DisableAutomaticOutliningOnce();
        }

        public interface IReviewBranchPanel
        {
            void ShowChangesetByChangesetTab(
                long changesetId,
                DiffViewEntryDescriptor selectedItem);

            /// <summary>
            /// afterUpdateDiffs runs once the tab's diffs are updated; ToComment passes the rest of
            /// its navigation here.
            /// </summary>
            void ShowEntireBranchTab(
                Action afterUpdateDiffs);

            bool IsEntireBranchTabSelected();
        }

        public interface IItemsTree
        {
            /// <summary>
            /// False sends navigation to the previous-revision route.
            /// </summary>
            bool RevisionExists(RepId repId, long revisionId);
            bool ItemExists(DiffViewEntryDescriptor descriptor);

            /// <summary>
            /// Returns false when the item cannot be selected as shown; the selection does not
            /// raise the tree's selection event.
            /// </summary>
            bool SelectVisibleItemWithoutFiringSelectionEvent(
                DiffViewEntryDescriptor itemToSelect);

            DiffViewEntry GetCurrentDiffEntry();
            DiffViewEntry GetDiffEntryFromDescriptor(
                DiffViewEntryDescriptor descriptor);
        }

        public interface IDiffNewerRevisionsInBranchPanel
        {
            void SetNavigation(
                DiffViewEntry currentEntry,
                RepId repId,
                long revisionId,
                long commentId,
                int line);

            void CleanNavigation();
        }

        public interface IDiffViewLogic
        {
            void SelectDiffViewEntry(
                DiffViewEntry entry);

            DiffViewEntry GetSelectedDiffViewEntry();
            void CleanFilter();
        }

        /// <summary>
        /// isBranchReview turns on the tab-switching routes in ToComment; the state object is
        /// shared and changed by this class.
        /// </summary>
        public Navigate(
            ICodeReviewWindow codeReviewWindow,
            IReviewBranchPanel reviewBranchPanel,
            IItemsTree itemsTree,
            IDiffNewerRevisionsInBranchPanel diffNewerRevisionsInBranchPanel,
            IDiffViewLogic diffViewLogic,
            bool isBranchReview,
            CodeReviewState codeReviewState,
            IGuiMessage guiMessage)
        {
            mCodeReviewWindow = codeReviewWindow;
            mReviewBranchPanel = reviewBranchPanel;
            mItemsTree = itemsTree;
            mDiffNewerRevisionsInBranchPanel = diffNewerRevisionsInBranchPanel;
            mDiffViewLogic = diffViewLogic;
            mbIsBranchReview = isBranchReview;
            mCodeReviewState = codeReviewState;
            mGuiMessage = guiMessage;
        }

        void INavigate.ToAppliedChangeset(RepId repId, long changesetId)
        {
            // A null descriptor opens the changeset with no item preselected.
            mReviewBranchPanel.ShowChangesetByChangesetTab(changesetId, null);
        }

        void INavigate.ToComment(RepId repId, long itemId, long revisionId,
            long changesetId, long commentId, int line)
        {
            // A changeset id of -1 is treated as no changeset. Example: a branch review comment
            // with changeset 57 takes the changeset-by-changeset route and returns.
            if (mbIsBranchReview && !(changesetId == -1))
            {
                GoToCommentForChangesetByChangesetReview(
                    repId, itemId, changesetId, commentId, line);
                return;
            }

            // The revision id is reset to -1, so the target counts as not displayed and the
            // stored-selection path runs once the entire-branch diffs are updated.
            if (mbIsBranchReview && !mReviewBranchPanel.IsEntireBranchTabSelected())
            {
                mCodeReviewState.CurrentRevisionId = -1;
                mReviewBranchPanel.ShowEntireBranchTab(
                    () => GoToCommentForBranchReview(repId, itemId, revisionId, commentId, line));
                return;
            }

            GoToCommentForBranchReview(repId, itemId, revisionId, commentId, line);
        }

        /// <summary>
        /// Finds the comment by exact revision, or falls back to locating the item when that
        /// revision is not in the tree.
        /// </summary>
        internal void GoToCommentForBranchReview(
            RepId repId, long itemId, long revisionId,
            long commentId, int line)
        {
            if (!mItemsTree.RevisionExists(repId, revisionId))
            {
                GoToCommentForPreviousRevision(repId, itemId, revisionId, commentId, line);
                return;
            }

            DiffViewEntryDescriptor descriptor = new DiffViewEntryDescriptor()
            {
                RepId = repId,
                RevId = revisionId
            };

            GoToCommentForEntryDescriptor(descriptor, line, commentId);
        }

        /// <summary>
        /// Matches by item id within the changeset. If that changeset is already shown, the comment
        /// is selected at once; otherwise the selection is stored before the tab switches.
        /// </summary>
        void GoToCommentForChangesetByChangesetReview(
            RepId repId, long itemId, long changesetId,
            long commentId, int line)
        {
            DiffViewEntryDescriptor descriptor = new DiffViewEntryDescriptor()
            {
                ItemId = itemId,
                RepId = repId
            };

            if (changesetId == mCodeReviewState.CurrentChangesetId)
            {
                GoToCommentForEntryDescriptor(descriptor, line, commentId);
                return;
            }

            // Stored before the switch so the pending line and comment are in state when the
            // changeset loads.
            mCodeReviewWindow.DisableAutomaticOutliningOnce();
            mCodeReviewState.CommentLineToSelect = line;
            mCodeReviewState.CommentIdToSelect = commentId;
            mReviewBranchPanel.ShowChangesetByChangesetTab(changesetId, descriptor);
        }

        void GoToCommentForPreviousRevision(RepId repId, long itemId, long revisionId,
            long commentId, int line)
        {
            DiffViewEntryDescriptor descriptor = new DiffViewEntryDescriptor()
            {
                RepId = repId,
                ItemId = itemId
            };

            // The first try selects the item as shown. If that fails but the item exists, the
            // filter is cleared and selection is tried once more. If the item is absent, an
            // informational deleted-item message is shown, with macOS-specific text.
            if (!mItemsTree.SelectVisibleItemWithoutFiringSelectionEvent(descriptor))
            {
                if (!mItemsTree.ItemExists(descriptor))
                {
                    mGuiMessage.ShowMessage(
                        PlasticLocalization.GetString(PlasticLocalization.Name.ItemDeletedDialogTitle),
                        PlatformIdentifier.IsMac() ?
                            PlasticLocalization.GetString(PlasticLocalization.Name.ItemDeletedDialogMessageForMacOS) :
                            PlasticLocalization.GetString(PlasticLocalization.Name.ItemDeletedDialogMessage),
                        GuiMessageType.Informative);

                    return;
                }

                mDiffViewLogic.CleanFilter();
                if (!mItemsTree.SelectVisibleItemWithoutFiringSelectionEvent(descriptor))
                    return;
            }

            DiffViewEntry currentEntry = mDiffViewLogic.GetSelectedDiffViewEntry();

            // When IsCommentedRevision accepts the selected entry, the comment is selected in
            // place and no revision panel is needed.
            if (IsCommentedRevision(currentEntry, repId, revisionId))
            {
                mCodeReviewWindow.SelectCommentOnTextBoxAtLine(currentEntry, line, commentId);
                return;
            }

            // The tree's current entry becomes the base the newer-revisions panel builds its
            // entries from.
            DiffViewEntry headEntry = mItemsTree.GetCurrentDiffEntry();

            mCodeReviewWindow.ShowRevisionNavigation();

            mDiffNewerRevisionsInBranchPanel.SetNavigation(
                headEntry, repId, revisionId, commentId, line);
        }

        /// <summary>
        /// Clears any newer-revisions navigation first. Example: with CurrentRevisionId 10 and an
        /// item at revision 12, the line and id are stored and the entry is selected; if both are
        /// 12, the comment is selected right away. A missing item does nothing.
        /// </summary>
        void GoToCommentForEntryDescriptor(DiffViewEntryDescriptor descriptor, int line, long commentId)
        {
            mDiffNewerRevisionsInBranchPanel.CleanNavigation();

            DiffViewEntry item = mItemsTree.GetDiffEntryFromDescriptor(descriptor);

            if (item == null)
                return;

            if (item.GetRevisionId() != mCodeReviewState.CurrentRevisionId)
            {
                mCodeReviewState.CommentLineToSelect = line;
                mCodeReviewState.CommentIdToSelect = commentId;
                mDiffViewLogic.SelectDiffViewEntry(item);
                return;
            }

            mCodeReviewWindow.SelectCommentOnTextBoxAtLine(item, line, commentId);
        }

        /// <summary>
        /// Expose the pending selection stored in the shared state.
        /// </summary>
        public int GetCommentLineToSelectForTesting()
        {
            return mCodeReviewState.CommentLineToSelect;
        }

        public long GetCommentIdToSelectForTesting()
        {
            return mCodeReviewState.CommentIdToSelect;
        }

        readonly CodeReviewState mCodeReviewState;
        readonly bool mbIsBranchReview;
        readonly IDiffViewLogic mDiffViewLogic;
        readonly IDiffNewerRevisionsInBranchPanel mDiffNewerRevisionsInBranchPanel;
        readonly IItemsTree mItemsTree;
        readonly IReviewBranchPanel mReviewBranchPanel;
        readonly ICodeReviewWindow mCodeReviewWindow;
        readonly IGuiMessage mGuiMessage;
    }
}
