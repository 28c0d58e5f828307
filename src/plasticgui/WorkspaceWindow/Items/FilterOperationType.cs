/*
 * Two filter operations: Add and Remove.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public enum FilterOperationType
    {
        Add,
        Remove
    }
}
