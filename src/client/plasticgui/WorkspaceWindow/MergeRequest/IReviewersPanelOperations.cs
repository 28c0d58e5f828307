/*
 * Contract for adding a reviewer, and for removing a reviewer or re-requesting review from one
 * given by SEID.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface IReviewersPanelOperations
    {
        void AddReviewer();
        void RemoveReviewer(SEID reviewer);
        void ReRequestReview(SEID reviewer);
    }
}
