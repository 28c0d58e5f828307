/*
 * Holds the code review navigation state that several views share: the current changeset, revision
 * and line, plus a comment line and comment id waiting to be selected. Every value uses -1 to mean
 * unset.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public class CodeReviewState
    {
        public long CurrentChangesetId { get { return mCurrentChangesetId; } }
        public int CurrentLine = -1;
        public long CurrentRevisionId = -1;
        public int CommentLineToSelect = -1;
        public long CommentIdToSelect = -1;

        public CodeReviewState()
        {
            CurrentLine = -1;
            CurrentRevisionId = -1;
            mCurrentChangesetId = -1;
            CommentLineToSelect = -1;
            CommentIdToSelect = -1;
        }

        /// <summary>
        /// Only a ChangesetInfo carries a changeset id. Any other RepObjectInfo, and null (which
        /// fails the type pattern), resets the id to -1.
        /// </summary>
        public void SetCurrentChangesetId(RepObjectInfo repObjectInfo)
        {
            if (repObjectInfo is ChangesetInfo changesetInfo)
            {
                mCurrentChangesetId = changesetInfo.ChangesetId;
                return;
            }
            
            mCurrentChangesetId = -1;
        }

        long mCurrentChangesetId;
    }
}
