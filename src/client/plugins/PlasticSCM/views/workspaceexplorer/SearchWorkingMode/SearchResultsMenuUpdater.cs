/*
 * Computes which context-menu operations apply to a search-result selection, as a flags value
 * built from a SelectedSearchResultsInfo summary. An empty selection, or one containing any
 * private item, yields None. Otherwise operations are added rule by rule. HasControlledItemActions
 * tells callers whether a computed set contains any controlled-item operation.
 */
using Codice.Client.Common.GameUI;
using PlasticGui.WorkspaceWindow.Items.Menu;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public class SearchResultsMenuUpdater
    {
        /// <summary>
        /// True when at least one of the six controlled-item flags is set, which is every flag
        /// GetControlledItemOperations can add.
        /// </summary>
        public static bool HasControlledItemActions(SearchResultsMenuOperations operations)
        {
            return operations.HasFlag(SearchResultsMenuOperations.Checkin)
                || operations.HasFlag(SearchResultsMenuOperations.Checkout)
                || operations.HasFlag(SearchResultsMenuOperations.LockAndCheckout)
                || operations.HasFlag(SearchResultsMenuOperations.UndoCheckout)
                || operations.HasFlag(SearchResultsMenuOperations.UndoChanges)
                || operations.HasFlag(SearchResultsMenuOperations.Update);
        }

        public static SearchResultsMenuOperations GetAvailableMenuOperations(
            SelectedSearchResultsInfo info)
        {
            SearchResultsMenuOperations operations = SearchResultsMenuOperations.None;

            // With nothing selected the any/every flags are not consulted at all.
            if (info.SelectedCount == 0)
                return operations;

            operations |= GetControlledItemOperations(info);

            return operations;
        }

        static SearchResultsMenuOperations GetControlledItemOperations(
            SelectedSearchResultsInfo info)
        {
            SearchResultsMenuOperations operations = SearchResultsMenuOperations.None;

            // A single private item suppresses every operation, even if the rest of the selection
            // is controlled.
            if (info.IsAnyPrivateSelected)
                return operations;

            // Update is offered for any non-empty selection with no private items.
            operations |= SearchResultsMenuOperations.Update;

            // Two checked-in files get no Checkin. Adding one directory to the selection makes
            // Checkin appear.
            if (info.IsAnyDirectorySelected || !info.IsCheckedinEverySelected)
                operations |= SearchResultsMenuOperations.Checkin;

            // Checkout needs at least one non-directory and no checked-out item. LockAndCheckout
            // also needs exactly one selected result.
            if (!info.IsDirectoryEverySelected && !info.IsAnyCheckedoutSelected)
            {
                operations |= SearchResultsMenuOperations.Checkout;

                if (info.SelectedCount == 1)
                    operations |= SearchResultsMenuOperations.LockAndCheckout;
            }

            // UndoCheckout requires every result to be checked out, while UndoChanges needs only
            // one changed result.
            if (info.IsCheckedoutEverySelected)
                operations |= SearchResultsMenuOperations.UndoCheckout;

            if (info.IsAnyChangedSelected)
                operations |= SearchResultsMenuOperations.UndoChanges;

            return operations;
        }
    }
}
