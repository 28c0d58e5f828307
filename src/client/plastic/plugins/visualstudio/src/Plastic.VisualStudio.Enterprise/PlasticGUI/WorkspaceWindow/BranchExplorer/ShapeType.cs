/*
 * Kinds of shapes drawn in the branch explorer, including merge links and captions.
 */
namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public enum ShapeType
    {
        Changeset,
        Branch,
        Label,
        MergeLink,
        BranchCaption,
        EmptyBranch
    }
}
