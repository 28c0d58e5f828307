/*
 * One-method view contract: ExitConfigurationMode, with no arguments and no result.
 */
namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public interface IWorkspaceExplorerView
    {
        void ExitConfigurationMode();
    }
}
