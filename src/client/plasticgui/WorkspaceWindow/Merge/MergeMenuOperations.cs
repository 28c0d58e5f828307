/*
 * Bit flags for merge view menu actions: merge choices, three diff pairings, history, annotate and
 * copy path, one bit each from 0 to 8.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Merge
{
    [Flags]
    public enum MergeMenuOperations
    {
        None = 0,
        MergeContributors = 1 << 0,
        MergeKeepingSourceChanges = 1 << 1,
        MergeKeepingWorkspaceChanges = 1 << 2,
        DiffSourceWithDestination = 1 << 3,
        DiffDestinationWithAncestor = 1 << 4,
        DiffSourceWithAncestor = 1 << 5,
        ShowHistory = 1 << 6,
        ShowAnnotate = 1 << 7,
        CopyFilePath = 1 << 8
    }
}
