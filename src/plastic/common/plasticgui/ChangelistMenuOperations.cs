/*
 * Bit flags for changelist menu actions, one bit each, so several can be combined in one value.
 */
using System;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    [Flags]
    public enum ChangelistMenuOperations
    {
        None = 0,
        Checkin = 1 << 0,
        Shelve = 1 << 1,
        Undo = 1 << 2,
        CreateNew = 1 << 3,
        Edit = 1 << 4,
        Delete = 1 << 5,
        MoveToChangelist = 1 << 6
    }
}
