/*
 * Bit flags for diff tree context menu actions, one bit each from SaveAs at bit 0 to CopyFilePath
 * at bit 8, combinable into one value.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Diff
{
    [Flags]
    public enum DiffTreeViewMenuOperations
    {
        None = 0,
        SaveAs = 1 << 0,
        Diff = 1 << 1,
        DiffInNewWindow = 1 << 2,
        History = 1 << 3,
        RevertChanges = 1 << 4,
        Undelete = 1 << 5,
        UndeleteToSpecifiedPaths = 1 << 6,
        Annotate = 1 << 7,
        CopyFilePath = 1 << 8
    }
}
