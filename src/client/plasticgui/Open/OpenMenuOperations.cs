/*
 * Bit flags for open menu actions: open, open with, open with a custom tool, or open in explorer.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Open
{
    [Flags]
    public enum OpenMenuOperations
    {
        None = 0,
        Open = 1 << 0,
        OpenWith = 1 << 1,
        OpenWithCustom = 1 << 2,
        OpenInExplorer = 1 << 3
    }
}
