/*
 * Turns a summary of the selected pending changes into menu operation flags combined with bitwise
 * OR. No selection yields None. Any selection gets CopyFilePath, plus operations that depend on
 * local, controlled or private items. A single selection can add diff, annotate, history and
 * search entries.
 */
namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class PendingChangesMenuUpdater
    {
       public static PendingChangesMenuOperations GetAvailableMenuOperations(
            SelectedChangesGroupInfo info)
        {
            PendingChangesMenuOperations result = PendingChangesMenuOperations.None;

            if (info.SelectedCount == 0)
                return result;

            result = PendingChangesMenuOperations.CopyFilePath;

            result |= GetSingleSelectionOperations(info);

            if (info.IsAnyLocalChangeSelected)
                result |= PendingChangesMenuOperations.ApplyLocalChanges;

            if (info.IsAnyControlledSelected)
                result |= PendingChangesMenuOperations.UndoChanges;

            // Delete is offered only when the selection holds no controlled items, so one
            // controlled item suppresses it.
            if (info.IsAnyPrivateSelected && !info.IsAnyControlledSelected)
                result |= PendingChangesMenuOperations.Delete;

            return result;
        }

        static PendingChangesMenuOperations GetSingleSelectionOperations(
            SelectedChangesGroupInfo info)
        {
            if (info.SelectedCount != 1)
                return PendingChangesMenuOperations.None;

            PendingChangesMenuOperations result = PendingChangesMenuOperations.None;

            if (info.IsApplicableDiffWorkspaceContent)
            {
                result |= PendingChangesMenuOperations.DiffWorkspaceContent;
                result |= PendingChangesMenuOperations.Annotate;
                result |= PendingChangesMenuOperations.History;
            }

            if (info.IsAnyPrivateSelected)
                result |= PendingChangesMenuOperations.SearchMatches;

            return result;
        }
    }
}
