/*
 * Bit flags for search-result menu actions such as checkin, checkout and undo, combined with
 * bitwise or.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Items.Menu
{
    [Flags]
    public enum SearchResultsMenuOperations
    {
        None = 0,
        Checkin = 1 << 0,
        Checkout = 1 << 1,
        LockAndCheckout = 1 << 2,
        UndoCheckout = 1 << 3,
        UndoChanges = 1 << 4,
        Update = 1 << 5
    }
}
