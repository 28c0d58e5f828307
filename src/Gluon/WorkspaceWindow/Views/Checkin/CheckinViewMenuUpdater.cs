/*
 * Works out which context-menu operations the checkin view offers for the current selection, as
 * one combined flags value. The public method adds the operations that fit any non-empty selection
 * and then merges in those that need exactly one selected item.
 */
using PlasticGui.WorkspaceWindow.PendingChanges;

namespace GluonGui.WorkspaceWindow.Views.Checkin
{
    public class CheckinViewMenuUpdater
    {
        public static CheckinViewMenuOperations GetAvailableMenuOperations(PlasticGui.WorkspaceWindow.PendingChanges.SelectedChangesGroupInfo info)
        {
            CheckinViewMenuOperations operations = CheckinViewMenuOperations.None;

            // An empty selection returns None, so no menu operation is available.
            if (info.SelectedCount == 0)
            {
                return operations;
            }

            operations |= CheckinViewMenuOperations.CopyFilePath;
            // The helper returns None unless exactly one item is selected, so OR-ing its result in
            // changes nothing for multi-item selections.
            operations |= GetSingleSelectionOperations(info);

            if (info.IsAnyLocalChangeSelected)
                operations |= CheckinViewMenuOperations.Checkout;

            if (info.IsAnyControlledSelected)
                operations |= CheckinViewMenuOperations.UndoChanges;

            // Delete is offered only for purely private selections; a mix of private and
            // controlled items gets UndoChanges but not Delete.
            if (info.IsAnyPrivateSelected && !info.IsAnyControlledSelected)
                operations |= CheckinViewMenuOperations.Delete;

            return operations;
        }

        static CheckinViewMenuOperations GetSingleSelectionOperations(PlasticGui.WorkspaceWindow.PendingChanges.SelectedChangesGroupInfo info)
        {
            CheckinViewMenuOperations operations = CheckinViewMenuOperations.None;

            if (info.SelectedCount != 1)
            {
                return operations;
            }

            if (info.IsApplicableDiffWorkspaceContent)
                operations |= CheckinViewMenuOperations.DiffWorkspaceContent;

            return operations;
        }
    }
}
