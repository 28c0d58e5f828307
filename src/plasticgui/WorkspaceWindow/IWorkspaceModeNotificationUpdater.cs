/*
 * Contract with one parameterless Update call that returns nothing.
 */
namespace PlasticGui.WorkspaceWindow
{
    public interface IWorkspaceModeNotificationUpdater
    {
        void Update();
    }
}
