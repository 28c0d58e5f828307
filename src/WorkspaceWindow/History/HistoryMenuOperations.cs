/*
 * Bit flags for history menu actions; each member is a distinct bit, so DiffWithPrevious with
 * SaveAs is 9.
 */
using System;

namespace PlasticGui.WorkspaceWindow.History
{
    [Flags]
    public enum HistoryMenuOperations
    {
        None = 0,
        DiffWithPrevious = 1 << 0,
        DiffSelected = 1 << 1,
        DiffChangeset = 1 << 2,
        SaveAs = 1 << 3,
        RevertTo = 1 << 4
    }
}
