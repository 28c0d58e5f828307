/*
 * Enables Open and Delete only when exactly one code review is selected; zero or several selected
 * reviews give None.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.CodeReviews
{
    public static class CodeReviewMenuUpdater
    {
        public static CodeReviewMenuOperations GetAvailableMenuOperations(
            int selectedCodeReviews)
        {
            CodeReviewMenuOperations availableOperations = CodeReviewMenuOperations.None;

            if (selectedCodeReviews != 1)
                return availableOperations;

            return CodeReviewMenuOperations.Open | CodeReviewMenuOperations.Delete;
        }
    }
}
