/*
 * Mutable review navigation state shared between components; -1 in any field means not set.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class CodeReviewState
    {
        public int CurrentLine;
        public long CurrentRevisionId;
        public int CommentLineToSelect;
        public long CommentIdToSelect;

        public long CurrentChangesetId { get { return mCurrentChangesetId; } }
        long mCurrentChangesetId;

        public CodeReviewState()
        {
            CurrentLine = -1;
            CurrentRevisionId = -1;
            mCurrentChangesetId = -1;
            CommentLineToSelect = -1;
            CommentIdToSelect = -1;
        }

        public void SetCurrentChangesetId(RepObjectInfo repObjectInfo)
        {
            // Only changeset objects set an id; any other object, or null, resets it to -1.
            if (repObjectInfo is ChangesetInfo)
            {
                mCurrentChangesetId = ((ChangesetInfo)repObjectInfo).ChangesetId;
            }
            else
                mCurrentChangesetId = -1;
        }
    }
}
