/*
 * Bit flags for changeset context menu actions, one distinct bit per action, so a set of enabled
 * actions is an OR of members and tested with a mask. Eighteen actions use bits 0 through 17, and
 * None is the empty set.
 */
using System;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    [Flags]
    public enum ChangesetMenuOperations
    {
        None = 0,
        DiffChangeset = 1 << 0,
        DiffWithAnotherChangeset = 1 << 1,
        DiffSelectedChangesets = 1 << 2,
        BrowseRepositoryOnChangeset = 1 << 3,
        CreateBranch = 1 << 4,
        LabelChangeset = 1 << 5,
        SwitchToChangeset = 1 << 6,
        MergeChangeset = 1 << 7,
        CherrypickChangeset = 1 << 8,
        SubtractiveCherrypick = 1 << 9,
        IntervalCherrypick = 1 << 10,
        SubtractiveIntervalCherrypick = 1 << 11,
        MergeToChangeset = 1 << 12,
        MoveChangeset = 1 << 13,
        DeleteChangeset = 1 << 14,
        RevertToChangeset = 1 << 15,
        NavigateToParent = 1 << 16,
        CreateCodeReview = 1 << 17
    }
}
