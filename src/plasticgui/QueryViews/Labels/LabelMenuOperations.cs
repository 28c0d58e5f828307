/*
 * Bit flags naming the operations a label context menu can offer, so several can be combined with
 * | and tested with & or HasFlag.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    [Flags]
    public enum LabelMenuOperations
    {
        /// <summary>
        /// None is zero, meaning no operations; testing HasFlag(None) is true for any value.
        /// </summary>
        None = 0,
        CreateLabel = 1 << 0,
        ApplyLabelToWorkspace = 1 << 1,
        SwitchToLabel = 1 << 2,
        MergeLabel = 1 << 3,
        MergeToLabel = 1 << 4,
        CreateBranch = 1 << 5,
        BrowseRepositoryOnLabel = 1 << 6,
        DiffWithAnotherLabel = 1 << 7,
        DiffSelectedLabels = 1 << 8,
        Rename = 1 << 9,
        Delete = 1 << 10,
        ViewPermissions = 1 << 11
    }
}
