/*
 * Drives the panel used when a comment sits on an older revision than the entry currently shown.
 * SetNavigation records the target (repository, revision, comment, line) and disables the panel
 * buttons. On a background thread it then fetches the commented revision and its branch and builds
 * two entries: one showing that revision, and one diffing it against the current entry. When the
 * fetch completes, the entries are stored only if the recorded target has not changed since, and
 * the commented revision is shown. The View methods replay the stored entries, and CleanNavigation
 * resets every field.
 */
using System;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using PlasticGui.Diff;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.Threading;

using IDiffNewerRevisionsInBranchPanel =
    PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Navigate.IDiffNewerRevisionsInBranchPanel;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class DiffNewerRevisionsInBranchPanelOperations :
        IDiffNewerRevisionsInBranchPanel
    {
        /// <summary>
        /// Target of the latest SetNavigation; RepId.Invalid and -1 mean there is none.
        /// IsCurrentNavigation compares against these to drop results of older requests.
        /// </summary>
        RepId mRepId;
        long mRevisionId = -1;
        long mCommentId = -1;
        int mLine = -1;
        /// <summary>
        /// Set only when a fetch completes for the current target; null before that and after
        /// CleanNavigation, and the View methods then pass null to the view.
        /// </summary>
        DiffViewEntry mCommentedEntry;
        DiffViewEntry mHeadEntry;
        /// <summary>
        /// The entry that was current when navigation was set; ViewLastInBranch passes it to
        /// ViewHead.
        /// </summary>
        DiffViewEntry mLastEntry;

        readonly IPanel mPanel;
        readonly IViewRevision mViewRevision;
        readonly CodeReviewRevisionBranchResolver mRevisionBranchResolver;

        public DiffNewerRevisionsInBranchPanelOperations(
            IBranchResolverWithPersmissionProtection brResolver,
            IViewRevision viewRevision,
            IPanel panel)
        {
            mRevisionBranchResolver = new CodeReviewRevisionBranchResolver(brResolver);
            mViewRevision = viewRevision;
            mPanel = panel;
        }

        public void CleanNavigation()
        {
            mRepId = RepId.Invalid;
            mRevisionId = -1;
            mCommentId = -1;
            mLine = -1;
            mCommentedEntry = null;
            mHeadEntry = null;
            mLastEntry = null;
        }

        public void SetNavigation(
            DiffViewEntry currentEntry,
            RepId repId,
            long revisionId,
            long commentId,
            int line)
        {
            mRepId = repId;
            mCommentId = commentId;
            mRevisionId = revisionId;
            mLine = line;
            // The buttons stay disabled until the background fetch ends.
            mPanel.DisableButtons();

            DiffViewEntry commentedEntry = null;
            DiffViewEntry headEntry = null;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);

            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // Runs off the UI thread and writes only to locals, so a slow earlier request
                // cannot overwrite fields that belong to a newer one.
                RevisionInfo commentedRevisionInfo = Plastic.API.GetRevisionInfo(
                    currentEntry.RepSpec, revisionId);

                string branchName = mRevisionBranchResolver.GetBranchNameForRevision(
                    currentEntry.RepSpec, commentedRevisionInfo);

                commentedEntry = BuildCommentedEntry(
                    currentEntry, commentedRevisionInfo, branchName);

                headEntry = BuildHeadEntry(
                    currentEntry, commentedRevisionInfo, branchName);
            },
            /*afterOperationDelegate*/ delegate
            {
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);

                    return;
                }

                mPanel.EnableButtons();

                // Another SetNavigation or CleanNavigation may have run during the fetch. Example:
                // the user opens comment A and then comment B before A's fetch returns; when A
                // completes, mCommentId holds B's id, so A's entries are discarded.
                if (!IsCurrentNavigation(repId, revisionId, commentId, line))
                    return;

                mCommentedEntry = commentedEntry;
                mHeadEntry = headEntry;
                mLastEntry = currentEntry;
                mPanel.SelectViewRevisionWithCommentsButton();

                // Shows the commented revision at once, matching the button just selected.
                mViewRevision.ViewRevisionWithComments(commentedEntry, line, commentId);
            });
        }

        public void ViewRevisionWithComments()
        {
            mViewRevision.ViewRevisionWithComments(mCommentedEntry, mLine, mCommentId);
        }

        public void ViewLastInBranch()
        {
            mViewRevision.ViewHead(mLastEntry, mLine);
        }

        public void ViewDiffWithHead()
        {
            mViewRevision.DiffWithHead(mHeadEntry, mLine);
        }

        void IDiffNewerRevisionsInBranchPanel.SetNavigation(
            DiffViewEntry currentEntry,
            RepId repId,
            long revisionId,
            long commentId,
            int line)
        {
            SetNavigation(currentEntry, repId, revisionId, commentId, line);
        }

        void IDiffNewerRevisionsInBranchPanel.CleanNavigation()
        {
            CleanNavigation();
        }

        bool IsCurrentNavigation(
            RepId repId,
            long revisionId,
            long commentId,
            int line)
        {
            return mRepId.Equals(repId)
                && mRevisionId == revisionId
                && mCommentId == commentId
                && mLine == line;
        }

        /// <summary>
        /// Keeps the current entry's left side and puts the commented revision on the right,
        /// addressed as branch#changeset. The type is then computed from the content, because the
        /// right side changed.
        /// </summary>
        static DiffViewEntry BuildCommentedEntry(
            DiffViewEntry currentEntry,
            RevisionInfo revisionInfo,
            string branchName)
        {
            DiffViewEntry entry = new DiffViewEntry();
            entry.Path = currentEntry.Path;
            entry.Left = currentEntry.Left;
            entry.Right = new CodeReviewData();
            entry.Right.bLocalData = false;
            entry.Right.Mount = GetRightMountPoint(currentEntry);
            entry.Right.RevSpec = GetRevisionSpec(revisionInfo, branchName);
            entry.Right.Revision = revisionInfo;
            entry.Right.DataType = revisionInfo.Type;
            DiffViewEntryBuilder.CalculateTypeFromContent(entry);
            return entry;
        }

        /// <summary>
        /// Keeps the current right side and type and puts the commented revision on the left, so
        /// the diff runs from the commented revision to the current one.
        /// </summary>
        static DiffViewEntry BuildHeadEntry(
            DiffViewEntry currentEntry,
            RevisionInfo revisionInfo,
            string branchName)
        {
            DiffViewEntry entry = new DiffViewEntry();
            entry.Path = currentEntry.Path;
            entry.Right = currentEntry.Right;
            entry.Type = currentEntry.Type;
            entry.Left = new CodeReviewData();
            entry.Left.bLocalData = false;
            entry.Left.Mount = GetRightMountPoint(currentEntry);
            entry.Left.RevSpec = GetRevisionSpec(revisionInfo, branchName);
            entry.Left.Revision = revisionInfo;
            entry.Left.DataType = revisionInfo.Type;
            return entry;
        }

        /// <summary>
        /// Uses the right side's mount and falls back to the left one when the right has none.
        /// </summary>
        static MountPoint GetRightMountPoint(DiffViewEntry currentEntry)
        {
            if (currentEntry.Right.Mount != null)
                return currentEntry.Right.Mount;

            return currentEntry.Left.Mount;
        }

        /// <summary>
        /// Joins the resolved branch name and the revision's changeset text with '#'.
        /// </summary>
        static string GetRevisionSpec(RevisionInfo revisionInfo, string branchName)
        {
            return string.Format("{0}#{1}", branchName, revisionInfo.ChangesetToString());
        }

        /// <summary>
        /// BuildCommentedEntry and BuildHeadEntry results are guarded by DisableButtons until
        /// EnableButtons runs after the fetch.
        /// </summary>
        public interface IPanel
        {
            void EnableButtons();
            void DisableButtons();
            void SelectViewRevisionWithCommentsButton();
        }

        /// <summary>
        /// Implemented by the view that opens a diff entry at a line; ViewRevisionWithComments also
        /// focuses the given comment.
        /// </summary>
        public interface IViewRevision
        {
            void ViewRevisionWithComments(DiffViewEntry entry, int line, long commentId);
            void DiffWithHead(DiffViewEntry entry, int line);
            void ViewHead(DiffViewEntry entry, int line);
        }
    }
}
