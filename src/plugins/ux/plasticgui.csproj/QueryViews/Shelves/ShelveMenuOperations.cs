/*
 * Bit flags for the operations a shelve context menu can offer.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews.Shelves
{
    [Flags]
    public enum ShelveMenuOperations
    {
        None = 0,
        ViewShelve = 1 << 0,
        ApplyShelveInWorkspace = 1 << 1,
        Delete = 1 << 2
    }
}
