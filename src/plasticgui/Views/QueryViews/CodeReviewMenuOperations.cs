/*
 * Bit flags that can be combined: None is zero, and every other value is a single bit.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    [Flags]
    public enum CodeReviewMenuOperations
    {
        None = 0,
        Open = 1 << 0,
        SwitchToBranch = 1 << 1,
        Delete = 1 << 2
    }
}
