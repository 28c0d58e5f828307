/*
 * Maps a changeset selection count to the menu operations to enable: exactly one selected
 * changeset enables diff and switch, while zero or several enable none.
 */
using PlasticGui.WorkspaceWindow.QueryViews.Changesets;

namespace GluonGui.WorkspaceWindow.Views.Changesets
{
    public static class ChangesetMenuUpdater
    {
        public static ChangesetMenuOperations GetAvailableMenuOperations(
            int selectedChangesetsCount)
        {
            ChangesetMenuOperations operations =
                ChangesetMenuOperations.None;

            if (selectedChangesetsCount != 1)
                return operations;

            return ChangesetMenuOperations.DiffChangeset |
                   ChangesetMenuOperations.SwitchToChangeset;
        }
    }
}
