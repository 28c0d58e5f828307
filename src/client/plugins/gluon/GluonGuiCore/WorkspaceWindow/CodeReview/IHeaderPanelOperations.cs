/*
 * Header actions for a code review: reloading it, showing its help, and getting its link.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public interface IHeaderPanelOperations
    {
        void ReloadReview();

        void ShowHelpForCodeReview(bool bFromHelpButton);

        string GetCodeReviewLink();
    }
}
