/*
 * Opens the code review window for a review of a repository object, optionally starting on the
 * review changes tab.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface ILaunchCodeReviewWindow
    {
        void Show(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            ReviewInfo reviewInfo,
            RepObjectInfo repObjectInfo,
            bool bShowReviewChangesTab);
    }
}
