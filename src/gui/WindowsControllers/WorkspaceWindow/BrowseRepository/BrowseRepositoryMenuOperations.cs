/*
 * Bit flags for browse-repository menu actions, combined with bitwise or.
 */
using System;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    [Flags]
    public enum BrowseRepositoryMenuOperations
    {
        None = 0,
        SaveAs = 1 << 0,
        DiffWithPrevious = 1 << 1,
        ShowHistory = 1 << 2
    }
}
