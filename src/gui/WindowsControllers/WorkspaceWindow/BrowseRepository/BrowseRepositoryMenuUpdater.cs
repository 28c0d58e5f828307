/*
 * Decides which context-menu operations the repository browser offers for a selection. An empty
 * selection gets none, and a single directory gets only history. Several selected items get none,
 * and a single file gets save-as, diff with previous and history. The selection counts as a
 * directory selection when any selected node is a directory or xlink, so a file plus a folder gets
 * no operations.
 */
namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public static class BrowseRepositoryMenuUpdater
    {
        public static BrowseRepositoryMenuOperations GetAvailableMenuOperations(
            SelectedBrowseRepositoryGroupInfo info)
        {
            BrowseRepositoryMenuOperations availableOperations =
                BrowseRepositoryMenuOperations.None;

            if (info.SelectedItemsCount == 0)
                return availableOperations;

            if (info.IsDirectorySelection)
            {
                if (info.SelectedItemsCount == 1)
                    return availableOperations | BrowseRepositoryMenuOperations.ShowHistory;

                return availableOperations;
            }

            if (info.SelectedItemsCount > 1)
                return availableOperations;

            return availableOperations |
                BrowseRepositoryMenuOperations.SaveAs |
                BrowseRepositoryMenuOperations.DiffWithPrevious |
                BrowseRepositoryMenuOperations.ShowHistory;
        }
    }
}
