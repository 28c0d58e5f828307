/*
 * Works out which changelist menu operations to enable from the current selection, returned as one
 * flag set. GetAvailableMenuOperations adds flags rule by rule, and AllAreUserDefined decides
 * whether Delete is allowed.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public class ChangelistMenuUpdater
    {
        public static ChangelistMenuOperations GetAvailableMenuOperations(
            SelectedChangesGroupInfo info,
            List<ChangeListInfo> selectedChangelists)
        {
            ChangelistMenuOperations menuOperations = ChangelistMenuOperations.None;

            // When neither changes nor changelists are selected, it returns None before any rule
            // runs.
            if (info.SelectedCount == 0 && selectedChangelists.Count == 0)
                return menuOperations;

            if (selectedChangelists.Count > 0)
            {
                menuOperations |= ChangelistMenuOperations.Checkin;
                menuOperations |= ChangelistMenuOperations.Shelve;
                menuOperations |= ChangelistMenuOperations.Undo;
                menuOperations |= ChangelistMenuOperations.CreateNew;
            }

            // Edit needs exactly one selected changelist, and it must be user-defined. For
            // example, two user-defined changelists enable Delete but not Edit.
            if (selectedChangelists.Count == 1 &&
                selectedChangelists[0].Type == ChangeListType.UserDefined)
            {
                menuOperations |= ChangelistMenuOperations.Edit;
            }

            if (AllAreUserDefined(selectedChangelists))
                menuOperations |= ChangelistMenuOperations.Delete;

            // MoveToChangelist needs at least one controlled item and no private item in the
            // selection.
            if (info.IsAnyControlledSelected && !info.IsAnyPrivateSelected)
            {
                menuOperations |= ChangelistMenuOperations.MoveToChangelist;
            }

            return menuOperations;
        }

        static bool AllAreUserDefined(List<ChangeListInfo> selectedChangelists)
        {
            // An empty list gives false, so Delete is not offered when only changes are selected.
            if (selectedChangelists.Count == 0)
                return false;

            foreach (ChangeListInfo info in selectedChangelists)
            {
                if (info.Type != ChangeListType.UserDefined)
                    return false;
            }

            return true;
        }
    }
}
