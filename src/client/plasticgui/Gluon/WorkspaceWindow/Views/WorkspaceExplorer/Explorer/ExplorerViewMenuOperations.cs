/*
 * Bit flags for Gluon workspace explorer menu actions; nineteen actions occupy bits 0 to 18, so
 * any subset fits one OR'ed value, with None as the empty set.
 */
using System;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    [Flags]
    public enum ExplorerViewMenuOperations
    {
        None = 0,
        HidePrivate = 1 << 0,
        ExcludePrivateSizes = 1 << 1,
        Delete = 1 << 2,
        CopyFilePath = 1 << 3,
        NewFile = 1 << 4,
        NewDirectory = 1 << 5,
        Rename = 1 << 6,
        Add = 1 << 7,
        AddRecursive = 1 << 8,
        Checkin = 1 << 9,
        Checkout = 1 << 10,
        LockAndCheckout = 1 << 11,
        CheckoutRecursive = 1 << 12,
        UndoCheckout = 1 << 13,
        UndoChanges = 1 << 14,
        Update = 1 << 15,
        DiffWithPrevious = 1 << 16,
        Cut = 1 << 17,
        Paste = 1 << 18
    }
}
