/*
 * Three choices: ask, keep the changes, or undo them.
 */
namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public enum UndoShelveBehavior
    {
        Ask,
        KeepChanges,
        UndoChanges
    }
}
