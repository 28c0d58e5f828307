/*
 * Three states for a selection: all visible, all hidden, or mixed.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public enum BranchSelectionHiddenState
    {
        AllVisible,
        AllHidden,
        Mixed
    }
}
