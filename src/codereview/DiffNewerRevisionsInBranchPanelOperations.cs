/*
 * Drives the panel used when a comment belongs to a revision other than the one currently listed.
 * SetNavigation records the requested repository, revision, comment and line. It then loads the
 * commented revision on a background waiter, resolves the revision's branch and builds two
 * entries: one diffing the current left side against the commented revision, and one diffing the
 * commented revision against the current right side. On completion the entries are kept only if
 * the recorded request is unchanged, and the commented revision is shown right away. The three
 * View methods replay the stored entries through IViewRevision.
 */
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Commands.WkTree;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public class DiffNewerRevisionsInBranchPanelOperations : Navigate.IDiffNewerRevisionsInBranchPanel
    {
        public interface IPanel
        {
            void EnableButtons();
            void DisableButtons();
            void SelectViewRevisionWithCommentsButton();
        }
    
        public interface IViewRevision
        {
            void ViewRevisionWithComments(DiffViewEntry entry, int line, long commentId);
            void DiffWithHead(DiffViewEntry entry, int line);
            void ViewHead(DiffViewEntry entry, int line);
        }
    
        public DiffNewerRevisionsInBranchPanelOperations(
            IBranchResolverWithPersmissionProtection brResolver, 
            IViewRevision viewRevision,
            IPanel panel)
        {
            // Branch names for revisions are resolved through this wrapper around the
            // permission-protected resolver.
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

            // Buttons stay disabled while the revision loads, and the completion callback enables
            // them again once the load has succeeded.
            mPanel.DisableButtons();

            DiffViewEntry commentedEntry = null;
            DiffViewEntry headEntry = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // This runs off the UI thread and writes only to captured locals. The fields
                    // are assigned in the completion callback after the staleness check.
                    RevisionInfo commentedRevInfo = Plastic.API.GetRevisionInfo(
                        currentEntry.RepSpec, revisionId);

                    string commentedBranchName = mRevisionBranchResolver.
                        GetBranchNameForRevision(currentEntry.RepSpec, commentedRevInfo);

                    commentedEntry = BuildCommentedEntry(currentEntry, commentedRevInfo, commentedBranchName);
                    headEntry = BuildHeadEntry(currentEntry, commentedRevInfo, commentedBranchName);
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    mPanel.EnableButtons();

                    // Drops stale results. If SetNavigation ran again, or CleanNavigation cleared
                    // the fields, while this load was running, the recorded request differs. For
                    // example, revision 5 is requested and then revision 8: when 5 finishes,
                    // mRevisionId is 8 and the entries for 5 are discarded.
                    if (!IsCurrentNavigation(repId, revisionId, commentId, line))
                        return;

                    mCommentedEntry = commentedEntry;
                    mHeadEntry = headEntry;
                    // The untouched current entry is kept so that ViewLastInBranch can return to
                    // what the tree shows.
                    mLastEntry = currentEntry;

                    mPanel.SelectViewRevisionWithCommentsButton();
                    mViewRevision.ViewRevisionWithComments(commentedEntry, line, commentId);
                });
        }

        public void ViewRevisionWithComments()
        {
            mViewRevision.ViewRevisionWithComments(
                mCommentedEntry, mLine, mCommentId);
        }

        public void ViewLastInBranch()
        {
            mViewRevision.ViewHead(mLastEntry, mLine);
        }

        public void ViewDiffWithHead()
        {
            mViewRevision.DiffWithHead(mHeadEntry, mLine);
        }

        void Navigate.IDiffNewerRevisionsInBranchPanel.SetNavigation(DiffViewEntry currentEntry, RepId repId, long revisionId, long commentId, int line)
        {
            SetNavigation(currentEntry, repId, revisionId, commentId, line);
        }

        void Navigate.IDiffNewerRevisionsInBranchPanel.CleanNavigation()
        {
            CleanNavigation();
        }

        /// <summary>
        /// All four values must match the values recorded by the latest SetNavigation for a
        /// completed load to count as current.
        /// </summary>
        bool IsCurrentNavigation(RepId repId, long revisionId, long commentId, int line)
        {
            return mRepId.Equals(repId)
                && mRevisionId == revisionId
                && mCommentId == commentId
                && mLine == line;
        }

        /// <summary>
        /// Keeps the current left side and puts the commented revision on the right. That revision
        /// is read from the repository (bLocalData false). The entry type is then recomputed from
        /// the content of both sides.
        /// </summary>
        static DiffViewEntry BuildCommentedEntry(DiffViewEntry currentEntry, RevisionInfo revisionInfo, string branchName)
        {
            DiffViewEntry result = new DiffViewEntry();
            result.Path = currentEntry.Path;

            result.Left = currentEntry.Left;

            result.Right = new CodeReviewData();
            result.Right.bLocalData = false;
            result.Right.Mount = GetRightMountPoint(currentEntry);
            result.Right.RevSpec = GetRevisionSpec(revisionInfo, branchName);
            result.Right.Revision = revisionInfo;
            result.Right.DataType = revisionInfo.Type;

            DiffViewEntryBuilder.CalculateTypeFromContent(result);
            return result;
        }

        /// <summary>
        /// Mirrors BuildCommentedEntry: the commented revision becomes the left side and the
        /// current right side is kept, so the diff runs from the commented revision to what is
        /// shown now. The current entry's type is copied, not recomputed.
        /// </summary>
        static DiffViewEntry BuildHeadEntry(DiffViewEntry currentEntry, RevisionInfo revisionInfo, string branchName)
        {
            DiffViewEntry result = new DiffViewEntry();
            result.Path = currentEntry.Path;
            result.Right = currentEntry.Right;
            result.Type = currentEntry.Type;

            result.Left = new CodeReviewData();
            result.Left.bLocalData = false;
            result.Left.Mount = GetRightMountPoint(currentEntry);
            result.Left.RevSpec = GetRevisionSpec(revisionInfo, branchName);
            result.Left.Revision = revisionInfo;
            result.Left.DataType = revisionInfo.Type;

            return result;
        }

        /// <summary>
        /// Prefers the right side's mount and falls back to the left side's when the right one is
        /// null. Both built entries use it for the side that holds the commented revision.
        /// </summary>
        static MountPoint GetRightMountPoint(DiffViewEntry currentEntry)
        {
            return currentEntry.Right.Mount != null ?
                currentEntry.Right.Mount :
                currentEntry.Left.Mount;
        }

        /// <summary>
        /// Builds a spec of the form branch#changeset. For example, branch name /main/task and
        /// changeset text 42 give /main/task#42.
        /// </summary>
        static string GetRevisionSpec(RevisionInfo revisionInfo, string branchName)
        {
            return string.Format("{0}#{1}", branchName, revisionInfo.ChangesetToString());
        }

        /// <summary>
        /// These identify the request recorded by the latest SetNavigation. IsCurrentNavigation
        /// compares them to reject late results.
        /// </summary>
        RepId mRepId;
        long mRevisionId = -1;
        long mCommentId = -1;
        int mLine = -1;

        /// <summary>
        /// These are set only when a load for the current request completes and are cleared by
        /// CleanNavigation. The View methods pass them on as they are.
        /// </summary>
        DiffViewEntry mCommentedEntry;
        DiffViewEntry mHeadEntry;
        DiffViewEntry mLastEntry;

        readonly IPanel mPanel;
        readonly IViewRevision mViewRevision;
        readonly CodeReviewRevisionBranchResolver mRevisionBranchResolver;
    }
}
