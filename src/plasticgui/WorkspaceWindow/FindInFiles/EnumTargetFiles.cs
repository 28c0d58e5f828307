/*
 * Three scopes of target files: all, visible or current.
 */
namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public enum EnumTargetFiles
    {
        All,
        Visible,
        Current
    }
}
