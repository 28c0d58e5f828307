/*
 * Maps the number of selected labels, and whether the workspace is temporary, to the menu
 * operations to enable.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public static class LabelMenuUpdater
    {
        public static LabelMenuOperations GetAvailableMenuOperations(
            int selectedLabelsCount, bool isTemporaryWorkspace)
        {
            // With nothing selected only label creation is offered; with exactly two selected only
            // diffing them is offered.
            if (selectedLabelsCount == 0)
                return LabelMenuOperations.CreateLabel;

            if (selectedLabelsCount == 2)
                return LabelMenuOperations.DiffSelectedLabels;

            // Three or more selected labels fall through to None, which disables every operation.
            LabelMenuOperations operations = LabelMenuOperations.None;

            if (selectedLabelsCount == 1)
            {
                operations =
                    LabelMenuOperations.CreateLabel |
                    LabelMenuOperations.ApplyLabelToWorkspace |
                    LabelMenuOperations.BrowseRepositoryOnLabel |
                    LabelMenuOperations.CreateBranch |
                    LabelMenuOperations.Rename |
                    LabelMenuOperations.ViewPermissions |
                    LabelMenuOperations.DiffWithAnotherLabel |
                    LabelMenuOperations.Delete |
                    LabelMenuOperations.MergeToLabel;

                // Switching to a label and merging from it act on the workspace, so a temporary
                // workspace gets neither; merging to a label stays available.
                if (!isTemporaryWorkspace)
                {
                    operations |= LabelMenuOperations.SwitchToLabel;
                    operations |= LabelMenuOperations.MergeLabel;
                }
            }

            return operations;
        }
    }
}
