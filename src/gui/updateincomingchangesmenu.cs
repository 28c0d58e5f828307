/*
 * Turns the flags from GetSelectedIncomingChangesGroupInfo into the menu operations offered for
 * the selection. An empty selection, or one that mixes categories, gets None. Otherwise the
 * directory-conflict, file-conflict or changes-to-apply rules decide, each combining operation
 * flags with bitwise or.
 */
using IncomingChangesMenuOperations = PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangesMenuOperations;

namespace PlasticGui.WorkspaceWindow.IncomingChanges
{
    public static class UpdateIncomingChangesMenu
    {
        public static IncomingChangesMenuOperations GetAvailableMenuOperations(
            SelectedIncomingChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return IncomingChangesMenuOperations.None;

            // All three flags false means the items span categories, for example one file conflict
            // and one changed item.
            if (!info.IsDirectoryConflictsSelection &&
                    !info.IsFileConflictsSelection &&
                    !info.IsChangesToApplySelection)
                return IncomingChangesMenuOperations.None;

            if (info.IsDirectoryConflictsSelection)
                return GetOperationsForDirectoryConflicts(info);

            if (info.IsFileConflictsSelection)
                return GetOperationsForFileConflicts(info);

            return GetOperationsForChangesToApplySelection(info);
        }

        static IncomingChangesMenuOperations GetOperationsForDirectoryConflicts(
            SelectedIncomingChangesGroupInfo info)
        {
            // Directory-conflict diffs are offered for a single item only. Each diff is added only
            // if the group info marked it applicable to that item.
            if (info.SelectedItemsCount != 1)
                return IncomingChangesMenuOperations.None;

            IncomingChangesMenuOperations operations =
                IncomingChangesMenuOperations.None;

            if (info.DirectoryConflictDiffInfo.IsYoursWithIncomingApplicable)
                operations |= IncomingChangesMenuOperations.DiffYoursWithIncoming;

            if (info.DirectoryConflictDiffInfo.IsIncomingChangesApplicable)
                operations |= IncomingChangesMenuOperations.DiffIncomingChanges;

            return operations;
        }


        static IncomingChangesMenuOperations GetOperationsForFileConflicts(
            SelectedIncomingChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return IncomingChangesMenuOperations.None;

            // The three merge operations are offered for any number of file conflicts.
            IncomingChangesMenuOperations operations =
                IncomingChangesMenuOperations.MergeContributors |
                IncomingChangesMenuOperations.MergeKeepingSourceChanges |
                IncomingChangesMenuOperations.MergeKeepingWorkspaceChanges;

            // Diffs need exactly one non-xlink item, so two file conflicts get only the merge
            // operations.
            if (info.SelectedItemsCount > 1 || info.IsXlink)
                return operations;

            operations |=
                IncomingChangesMenuOperations.DiffYoursWithIncoming |
                IncomingChangesMenuOperations.DiffIncomingChanges;

            return operations;
        }

        static IncomingChangesMenuOperations GetOperationsForChangesToApplySelection(
            SelectedIncomingChangesGroupInfo info)
        {
            // Only a single item in the Changed category gets DiffIncomingChanges; other change
            // kinds get nothing.
            if (info.SelectedItemsCount != 1)
                return IncomingChangesMenuOperations.None;

            if (!info.IsChanged)
                return IncomingChangesMenuOperations.None;

            return IncomingChangesMenuOperations.DiffIncomingChanges;
        }
    }
}
