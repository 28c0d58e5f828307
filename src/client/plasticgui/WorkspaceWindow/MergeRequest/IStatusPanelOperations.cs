/*
 * Sets the current reviewer's review status together with a comment on that change.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public interface IStatusPanelOperations
    {
        void UpdateCurrentReviewerStatus(CodeReviewStatus status, string statusChangeComment);
    }
}
