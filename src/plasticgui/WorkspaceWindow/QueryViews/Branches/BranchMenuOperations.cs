/*
 * Bit flags naming the operations a branch context menu can offer, combinable into one value; None
 * means no operations.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    [Flags]
    public enum BranchMenuOperations
    {
        None = 0,
        CreateBranch = 1 << 0,
        CreateTopLevelBranch = 1 << 1,
        SwitchToBranch = 1 << 2,
        MergeBranch = 1 << 3,
        CherryPickBranch = 1 << 4,
        MergeToBranch = 1 << 5,
        DiffBranch = 1 << 6,
        DiffWithAnotherBranch = 1 << 7,
        ViewChangesets = 1 << 8,
        Rename = 1 << 9,
        Delete = 1 << 10,
        HideUnhide = 1 << 11,
        Replicate = 1 << 12,
        NavigateToBase = 1 << 13,
        CreateCodeReview = 1 << 14,
        CreateMergeRequest = 1 << 15,
        FilterSelected = 1 << 16,
        /// <summary>
        /// Highest flag is 1 &lt;&lt; 17, so all values fit in the int underlying type.
        /// </summary>
        ViewPermissions = 1 << 17
    }
}
