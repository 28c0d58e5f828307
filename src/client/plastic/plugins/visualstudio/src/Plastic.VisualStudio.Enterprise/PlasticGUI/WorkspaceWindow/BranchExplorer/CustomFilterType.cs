/*
 * Branch explorer custom filter kinds: selected items, selected plus related, or pending merges.
 */
namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public enum CustomFilterType
    {
        Selected,
        SelectedAndRelated,
        PendingMergesSelected
    }
}
