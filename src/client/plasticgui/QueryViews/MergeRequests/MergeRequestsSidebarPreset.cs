/*
 * Merge requests sidebar presets: none, needs my review, or opened by me.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public enum MergeRequestsSidebarPreset
    {
        None,
        NeedsMyReview,
        OpenedByMe
    }
}
