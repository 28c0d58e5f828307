/*
 * Chooses the shelve menu operations from the selection count: none for zero, Delete for any other
 * count, and viewing and applying only when exactly one shelve is selected.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Shelves
{
    public static class ShelveMenuUpdater
    {
        public static ShelveMenuOperations GetAvailableMenuOperations(int selectedShelvesCount)
        {
            if (selectedShelvesCount == 0)
                return ShelveMenuOperations.None;

            ShelveMenuOperations ops = ShelveMenuOperations.Delete;

            if (selectedShelvesCount == 1)
            {
                ops |= ShelveMenuOperations.ViewShelve
                    | ShelveMenuOperations.ApplyShelveInWorkspace;
            }

            return ops;
        }
    }
}
