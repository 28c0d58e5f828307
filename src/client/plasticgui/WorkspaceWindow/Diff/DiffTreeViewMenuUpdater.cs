/*
 * Turns the flags of a SelectedDiffsGroupInfo into the diff tree menu operations. It ORs one flag
 * per allowed action onto None, so a selection that allows nothing yields None.
 */
namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class DiffTreeViewMenuUpdater
    {
        public static DiffTreeViewMenuOperations GetAvailableMenuOperations(
            SelectedDiffsGroupInfo groupInfo)
        {
            DiffTreeViewMenuOperations operations =
                DiffTreeViewMenuOperations.None;

            if (groupInfo.AllowSaveAsSelection)
                operations |= DiffTreeViewMenuOperations.SaveAs;

            // Allowing diff enables two operations at once: Diff and DiffInNewWindow.
            if (groupInfo.AllowDiffSelection)
                operations |= DiffTreeViewMenuOperations.Diff |
                    DiffTreeViewMenuOperations.DiffInNewWindow;

            if (groupInfo.AllowHistorySelection)
                operations |= DiffTreeViewMenuOperations.History;

            if (groupInfo.AllowRevertChangesSelection)
                operations |= DiffTreeViewMenuOperations.RevertChanges;

            if (groupInfo.AllowUndeleteSelection)
                operations |= DiffTreeViewMenuOperations.Undelete;

            if (groupInfo.AllowUndeleteToSpecifiedPathsSelection)
                operations |= DiffTreeViewMenuOperations.UndeleteToSpecifiedPaths;

            if (groupInfo.AllowAnnotateSelection)
                operations |= DiffTreeViewMenuOperations.Annotate;

            if (groupInfo.AllowCopyFilePathSelection)
                operations |= DiffTreeViewMenuOperations.CopyFilePath;

            return operations;
        }
    }
}
