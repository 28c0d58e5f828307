/*
 * Works out which branch context-menu operations to enable from the selection size, Gluon mode,
 * temporary-workspace state, whether the branch is top-level, and hidden state. It builds a flags
 * value in stages and returns early at each limit.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public static class BranchMenuUpdater
    {
        public static BranchMenuOperations GetAvailableMenuOperations(
            int selectedBranchesCount,
            bool isGluonMode,
            bool isTemporaryWorkspace,
            bool isSelectedBranchTopLevel,
            BranchSelectionHiddenState hiddenState)
        {
            if (selectedBranchesCount == 0)
            {
                var result = BranchMenuOperations.None;
                return result;
            }

            BranchMenuOperations operations = 
                BranchMenuOperations.Delete |
                BranchMenuOperations.FilterSelected;

            if (hiddenState != BranchSelectionHiddenState.Mixed)
            {
                operations |= BranchMenuOperations.HideUnhide;
            }

            // Several selected branches get only Delete, FilterSelected and possibly HideUnhide;
            // every operation added below needs exactly one selected branch.
            if (selectedBranchesCount > 1)
                return operations;

            operations |=
                BranchMenuOperations.CreateBranch |
                BranchMenuOperations.CreateTopLevelBranch |
                BranchMenuOperations.DiffBranch |
                BranchMenuOperations.DiffWithAnotherBranch |
                BranchMenuOperations.ViewChangesets |
                BranchMenuOperations.Rename |
                BranchMenuOperations.Replicate |
                BranchMenuOperations.NavigateToBase |
                BranchMenuOperations.CreateCodeReview |
                BranchMenuOperations.ViewPermissions;

            if (!isSelectedBranchTopLevel)
                operations |= BranchMenuOperations.CreateMergeRequest;

            if (!isGluonMode)
                operations |= BranchMenuOperations.MergeToBranch;

            // Order matters here. A temporary workspace stops at this point, so it never gets
            // SwitchToBranch, MergeBranch or CherryPickBranch, and Gluon mode stops right after
            // SwitchToBranch. For example, one non-top-level branch in a regular non-Gluon
            // workspace collects every flag, including CreateMergeRequest.
            if (isTemporaryWorkspace)
                return operations;

            operations |= BranchMenuOperations.SwitchToBranch;

            if (isGluonMode)
                return operations;

            operations |=
                BranchMenuOperations.MergeBranch |
                BranchMenuOperations.CherryPickBranch;

            return operations;
        }
    }
}
