/*
 * Byte flag set for filtering merge requests; Default is Open plus IncludeReviews, which is 18.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    [Flags]
    public enum MergeRequestStatusFilter : byte
    {
        None = 0,
        Draft = 1,
        Open = 2,
        Closed = 4,
        Merged = 8,
        IncludeReviews = 16,
        Default = Open | IncludeReviews
    }
}
