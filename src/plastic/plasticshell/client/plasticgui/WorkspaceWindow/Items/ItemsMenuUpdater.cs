/*
 * Computes the context-menu operations allowed for the current selection as a bit set, using only
 * the summary in SelectedPathsGroupInfo. An empty selection gives None. Otherwise copying the path
 * and the link are always offered. Each helper then adds flags under its own conditions. Flags are
 * only ever ORed in, never removed, so one helper cannot cancel another.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public static class ItemsMenuUpdater
    {
        public static ItemMenuOperations GetAvailableMenuOperations(SelectedPathsGroupInfo info)
        {
            ItemMenuOperations ops = ItemMenuOperations.None;

            if (info.SelectedCount == 0)
                return ops;

            ops |= ItemMenuOperations.CopyFilePath | ItemMenuOperations.CopyLink;

            ops |= GetSingleSelectionOperations(info);
            ops |= GetSingleDirectorySelectionOperations(info);

            ops |= GetRevisionTypeOperations(info);

            ops |= GetAddOperations(info);

            ops |= GetNonRootOperations(info);

            ops |= GetControlledItemOperations(info);

            // Undo checkout is offered only when no checked-in item and no private item is in the
            // selection.
            if (!info.IsAnyCheckedinSelected && !info.IsAnyPrivateSelected)
                ops |= ItemMenuOperations.UndoCheckout;

            if (info.FirstIsXlink)
                ops |= ItemMenuOperations.EditXlink;

            return ops;
        }

        private static ItemMenuOperations GetSingleSelectionOperations(
            SelectedPathsGroupInfo info)
        {
            if (info.SelectedCount != 1)
                return ItemMenuOperations.None;

            ItemMenuOperations ops = ItemMenuOperations.None;

            // Diff with previous is offered only for one controlled file, never for a directory.
            if (info.FirstIsControlled && !info.FirstIsDirectory)
                ops |= ItemMenuOperations.DiffWithPrevious;

            if (!info.IsRootSelected)
                ops |= ItemMenuOperations.Rename;

            if (!info.IsAnyPrivateSelected)
            {
                ops |= ItemMenuOperations.ViewPathPermissions;
            }

            if (!info.IsAnyPrivateSelected && !info.IsEmptyWorkspace)
                ops |= ItemMenuOperations.ShowAnnotate;

            // History also needs no added item selected and a non-empty workspace.
            if (!info.IsAnyPrivateSelected && !info.IsAnyAddedSelected && !info.IsEmptyWorkspace)
                ops |= ItemMenuOperations.ShowHistory;

            return ops;
        }

        private static ItemMenuOperations GetSingleDirectorySelectionOperations(
            SelectedPathsGroupInfo info)
        {
            if (info.SelectedCount != 1 || !info.FirstIsDirectory)
                return ItemMenuOperations.None;

            ItemMenuOperations ops = ItemMenuOperations.NewFile | ItemMenuOperations.NewDirectory;

            // A private directory offers only new file and new directory; creating an xlink or
            // pasting needs a controlled directory.
            if (!info.FirstIsControlled)
                return ops;

            ops |= ItemMenuOperations.CreateXlink;
            // Paste also needs pending cut items.
            if (info.HasCutItems) ops |= ItemMenuOperations.Paste;

            return ops;
        }

        private static ItemMenuOperations GetRevisionTypeOperations(SelectedPathsGroupInfo info)
        {
            ItemMenuOperations ops = ItemMenuOperations.None;

            // The flags swap: a binary item selected offers switching to text, and a text item
            // offers switching to binary. Both can appear in a mixed selection.
            if (info.IsAnyBinSelected)
                ops |= ItemMenuOperations.SetTxtRevisionType;

            if (info.IsAnyTextSelected)
                ops |= ItemMenuOperations.SetBinRevisionType;

            return ops;
        }

        private static ItemMenuOperations GetAddOperations(SelectedPathsGroupInfo info)
        {
            ItemMenuOperations ops = ItemMenuOperations.None;

            // Any item outside the workspace disables both add operations.
            if (info.IsAnyItemOutsideWorkspace)
                return ops;

            // Add needs private items and no added, checked-in or checked-out item in the
            // selection.
            if (info.IsAnyPrivateSelected && !IsAnyControlledSelected(info))
                ops |= ItemMenuOperations.Add;

            // Recursive add depends only on a directory being selected, controlled or not.
            if (info.IsAnyDirectorySelected && !info.IsEmptyWorkspace)
                ops |= ItemMenuOperations.AddRecursive;

            return ops;
        }

        private static bool IsAnyControlledSelected(SelectedPathsGroupInfo info)
        {
            return info.IsAnyAddedSelected || info.IsAnyCheckedinSelected || info.IsAnyCheckedoutSelected;
        }

        private static ItemMenuOperations GetNonRootOperations(SelectedPathsGroupInfo info)
        {
            ItemMenuOperations ops = ItemMenuOperations.None;

            // Selecting the root disables delete and cut.
            if (info.IsRootSelected)
                return ops;

            ops |= ItemMenuOperations.Delete;

            if (!info.IsAnyPrivateSelected)
                ops |= ItemMenuOperations.Cut;

            return ops;
        }

        private static ItemMenuOperations GetControlledItemOperations(SelectedPathsGroupInfo info)
        {
            ItemMenuOperations ops = ItemMenuOperations.None;

            if (info.IsAnyPrivateSelected)
                return ops;

            // Check-in is offered when a directory is selected or when no checked-in item is
            // selected, and only in a non-empty workspace.
            if (!info.IsEmptyWorkspace && (info.IsAnyDirectorySelected || !info.IsAnyCheckedinSelected))
                ops |= ItemMenuOperations.Checkin;

            if (!info.IsAnyDirectorySelected && !info.IsAnyCheckedoutSelected)
                ops |= ItemMenuOperations.Checkout;

            // Same conditions as checkout plus exactly one item selected.
            if (!info.IsAnyDirectorySelected && !info.IsAnyCheckedoutSelected && info.SelectedCount == 1)
            {
                ops |= ItemMenuOperations.LockAndCheckout;
            }

            return ops;
        }
    }
}
