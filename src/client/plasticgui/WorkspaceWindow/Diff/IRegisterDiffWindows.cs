/*
 * Marker interface with no members, passed as the first argument of diff window close callbacks.
 */
namespace PlasticGui.WorkspaceWindow.Diff
{
    public interface IRegisterDiffWindows
    {
    }
}
