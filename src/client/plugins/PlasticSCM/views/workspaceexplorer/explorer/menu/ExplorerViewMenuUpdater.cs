/*
 * Computes the explorer's context-menu operations from a SelectedPathsGroupInfo summary, as a
 * flags value. HidePrivate and ExcludePrivateSizes are always present, even with nothing selected.
 * Delete, CopyFilePath, Rename, NewFile and NewDirectory need only a selection. Every other
 * operation requires that no selected item lies outside the workspace, and "controlled" means no
 * private item is selected.
 */
using PlasticGui;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Items.Menu;
using PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.BrowseRepository;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Common;
using Codice.Client.Commands;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class ExplorerViewMenuUpdater
    {
        public static ExplorerViewMenuOperations GetAvailableMenuOperations(
            SelectedPathsGroupInfo info)
        {
            ExplorerViewMenuOperations operations = ExplorerViewMenuOperations.None;
            operations |= ExplorerViewMenuOperations.HidePrivate;
            operations |= ExplorerViewMenuOperations.ExcludePrivateSizes;

            if (info.SelectedCount == 0)
                return operations;

            operations |=
                ExplorerViewMenuOperations.Delete
                | ExplorerViewMenuOperations.CopyFilePath;

            // Shorthands for the rules below. Note that the directory, checked-in, changed and
            // checked-out values are "every selected" tests, while bIsAnyDirectory is an "any"
            // test.
            bool bIsControlled = !info.IsAnyPrivateSelected;
            bool bIsOneSelection = info.SelectedCount == 1;
            bool bIsDirectory = info.IsDirectoryEverySelected;
            bool bIsCheckedin = info.IsCheckedinEverySelected;
            bool bIsChanged = info.IsChangedEverySelected;
            bool bIsCheckedout = info.IsCheckedoutEverySelected;
            bool bIsAnyDirectory = info.IsAnyDirectorySelected;
            bool bIsAnyItemOutside = info.IsAnyItemOutsideWorkspace;

            // NewFile and NewDirectory need exactly one selected item, and it must be a directory.
            if (bIsOneSelection && bIsDirectory)
            {
                operations |=
                    ExplorerViewMenuOperations.NewFile
                    | ExplorerViewMenuOperations.NewDirectory;
            }

            if (bIsOneSelection)
                operations |= ExplorerViewMenuOperations.Rename;

            // A selection that reaches outside the workspace keeps only the operations added so
            // far.
            if (bIsAnyItemOutside)
                return operations;

            // Add is offered when any private item is selected. AddRecursive is added for any
            // directory, whether or not it is controlled.
            if (!bIsControlled)
                operations |= ExplorerViewMenuOperations.Add;

            if (bIsAnyDirectory)
                operations |= ExplorerViewMenuOperations.AddRecursive;

            // A single checked-in file gets no Checkin, but a checked-in directory does.
            if (bIsControlled && (bIsAnyDirectory || !bIsCheckedin))
                operations |= ExplorerViewMenuOperations.Checkin;

            // Because these are "every" tests, a mix of checked-out and non-checked-out files
            // still gets Checkout. A selection made up only of directories never does.
            if (bIsControlled && !bIsCheckedout && !bIsDirectory)
                operations |= ExplorerViewMenuOperations.Checkout;

            if (bIsControlled && !bIsCheckedout && !bIsDirectory && bIsOneSelection)
                operations |= ExplorerViewMenuOperations.LockAndCheckout;

            if (bIsControlled && bIsAnyDirectory)
                operations |= ExplorerViewMenuOperations.CheckoutRecursive;

            // UndoCheckout and UndoChanges require every selected item to be in that state, and
            // they do not check bIsControlled.
            if (bIsCheckedout)
                operations |= ExplorerViewMenuOperations.UndoCheckout;

            if (bIsChanged)
                operations |= ExplorerViewMenuOperations.UndoChanges;

            if (bIsControlled)
                operations |= ExplorerViewMenuOperations.Update;

            if (bIsOneSelection && bIsControlled && !bIsDirectory)
                operations |= ExplorerViewMenuOperations.DiffWithPrevious;

            if (bIsControlled)
                operations |= ExplorerViewMenuOperations.Cut;

            // Paste needs exactly one controlled directory and at least one item already cut.
            if (bIsOneSelection && bIsDirectory && bIsControlled && info.HasCutItems)
            {
                operations |= ExplorerViewMenuOperations.Paste;
            }

            return operations;
        }
    }
}
