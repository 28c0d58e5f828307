/*
 * Listener to notify after the repositories view has been refreshed.
 */
namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public interface IRepositoriesViewRefreshListener
    {
        void OnViewRefreshed();
    }
}
