/*
 * Names the views whose contents can be filtered, one value per view.
 */
namespace PlasticGui.WorkspaceWindow.Filters
{
    public enum FilterableViewType
    {
        BranchExplorerView,
        BranchesView,
        ChangesetsView,
        LabelsView,
        AttributesView,
        CodeReviewsView,
        MergeRequestsView,
        ShelvesView
    }
}
