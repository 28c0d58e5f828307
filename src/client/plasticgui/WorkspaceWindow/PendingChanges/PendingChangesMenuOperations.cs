/*
 * Bit flags for pending changes menu actions, bits 0 to 7 from CopyFilePath to Delete, combinable
 * by OR.
 */
using System;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    [Flags]
    public enum PendingChangesMenuOperations
    {
        None = 0,
        CopyFilePath = 1 << 0,
        DiffWorkspaceContent = 1 << 1,
        Annotate = 1 << 2,
        History = 1 << 3,
        SearchMatches = 1 << 4,
        ApplyLocalChanges = 1 << 5,
        UndoChanges = 1 << 6,
        Delete = 1 << 7
    }
}
