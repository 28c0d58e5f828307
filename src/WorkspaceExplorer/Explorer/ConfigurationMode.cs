/*
 * Internal switch between the workspace explorer's Explorer and Configuration modes.
 */
namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    internal enum ConfigurationMode
    {
        Explorer,
        Configuration
    }
}
