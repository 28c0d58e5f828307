/*
 * Supplies a server's repositories, with a flag about deleted ones.
 */
using System.Collections;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public interface IRepositoriesProvider
    {
        IList GetRepositories(string server, bool bFilterDeleted);
    }
}
