/*
 * Computes the code review menu operations for the current selection: none unless exactly one
 * review is selected, then Open and Delete, plus SwitchToBranch when the review targets a branch.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public static class CodeReviewMenuUpdater
    {
        public static CodeReviewMenuOperations GetAvailableMenuOperations(
            int selectedCodeReviews, ObjectType? selectedReviewTargetType)
        {
            CodeReviewMenuOperations ops = CodeReviewMenuOperations.None;
            if (selectedCodeReviews != 1)
                return ops;

            ops = CodeReviewMenuOperations.Open | CodeReviewMenuOperations.Delete;

            // A null target type compares unequal to Branch, so no switch is offered.
            if (selectedReviewTargetType == ObjectType.Branch)
                ops |= CodeReviewMenuOperations.SwitchToBranch;

            return ops;
        }
    }
}
