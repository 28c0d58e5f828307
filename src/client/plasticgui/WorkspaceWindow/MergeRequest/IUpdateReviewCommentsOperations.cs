/*
 * Refreshes review comments for a diff entry, or for a revision while selecting a given comment
 * and line.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface IUpdateReviewCommentsOperations
    {
        void UpdateReviewComments(DiffViewEntry entry);
        void UpdateCommentsForRevision(long revisionId, int commentLineToSelect, long commentIdToSelect);
    }
}
