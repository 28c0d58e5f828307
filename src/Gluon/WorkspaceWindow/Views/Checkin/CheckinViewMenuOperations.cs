/*
 * Flag set of check-in view menu actions, one shifted bit each, from 1 through 16.
 */
using System;

namespace GluonGui.WorkspaceWindow.Views.Checkin
{
    [Flags]
    public enum CheckinViewMenuOperations
    {
        None = 0,
        DiffWorkspaceContent = 1 << 0,
        Checkout = 1 << 1,
        UndoChanges = 1 << 2,
        Delete = 1 << 3,
        CopyFilePath = 1 << 4
    }
}
