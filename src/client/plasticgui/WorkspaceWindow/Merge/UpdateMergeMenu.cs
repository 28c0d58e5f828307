/*
 * Turns a SelectedMergeChangesGroupInfo into the set of merge menu operations. With no uniform
 * group, nothing is offered. Otherwise directory conflicts are checked first, then file conflicts,
 * then changes to apply. Most operations need exactly one selected item.
 */
namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class UpdateMergeMenu
    {
        public static MergeMenuOperations GetAvailableMenuOperations(
            SelectedMergeChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return MergeMenuOperations.None;

            if (!info.IsDirectoryConflictsSelection
                && !info.IsFileConflictsSelection
                && !info.IsChangesToApplySelection)
                return MergeMenuOperations.None;

            if (info.IsDirectoryConflictsSelection)
                return GetOperationsForDirectoryConflicts(info);

            if (info.IsFileConflictsSelection)
                return GetOperationsForFileConflicts(info);

            return GetOperationsForAutomaticMerges(info);
        }

        /// <summary>
        /// Several items allow only copying paths; one item adds the source/destination diff when
        /// the directory conflict supports it.
        /// </summary>
        static MergeMenuOperations GetOperationsForDirectoryConflicts(
            SelectedMergeChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return MergeMenuOperations.None;

            MergeMenuOperations availableOperations = MergeMenuOperations.CopyFilePath;

            if (info.SelectedItemsCount != 1)
                return availableOperations;

            if (info.IsDiffSourceWithDestinationApplicable)
                availableOperations |= MergeMenuOperations.DiffSourceWithDestination;

            return availableOperations;
        }

        static MergeMenuOperations GetOperationsForFileConflicts(
            SelectedMergeChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return MergeMenuOperations.None;

            MergeMenuOperations availableMenuOperations = MergeMenuOperations.MergeContributors
                | MergeMenuOperations.MergeKeepingSourceChanges
                | MergeMenuOperations.MergeKeepingWorkspaceChanges
                | MergeMenuOperations.CopyFilePath;

            // Multiple items or an xlink get only the merge actions and path copy; a single
            // non-xlink file adds the diffs, history and annotate.
            if (info.SelectedItemsCount > 1 || info.IsXlink)
                return availableMenuOperations;

            availableMenuOperations |= MergeMenuOperations.DiffSourceWithDestination
                | MergeMenuOperations.DiffDestinationWithAncestor
                | MergeMenuOperations.DiffSourceWithAncestor
                | MergeMenuOperations.ShowHistory
                | MergeMenuOperations.ShowAnnotate;

            return availableMenuOperations;
        }

        /// <summary>
        /// A single item adds history and annotate, and a diff against the ancestor only if it is
        /// in the Changed category.
        /// </summary>
        static MergeMenuOperations GetOperationsForAutomaticMerges(
            SelectedMergeChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return MergeMenuOperations.None;

            MergeMenuOperations availableOperations = MergeMenuOperations.CopyFilePath;

            if (info.SelectedItemsCount != 1)
                return availableOperations;

            availableOperations |=
                MergeMenuOperations.ShowHistory | MergeMenuOperations.ShowAnnotate;

            if (!info.IsChanged)
                return availableOperations | MergeMenuOperations.None;

            return availableOperations | MergeMenuOperations.DiffSourceWithAncestor;
        }
    }
}
