/*
 * Byte flag set of review states; All ORs the three states, giving 7.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    [Flags]
    public enum CodeReviewStatus : byte
    {
        None = 0,
        UnderReview = 1,
        Reviewed = 2,
        ReworkRequired = 4,
        All = UnderReview | Reviewed | ReworkRequired
    }
}
