/*
 * Lists the repositories of a given cloud server through the Plastic API, and returns a new empty
 * list without querying when the server is null or empty.
 */
using System.Collections;

using static PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class CloudRepositoriesProvider : IRepositoriesProvider
    {
        IList IRepositoriesProvider.GetRepositories(string server, bool bFilterDeleted)
        {
            if (string.IsNullOrEmpty(server))
                return new ArrayList();

            return API.GetAllRepositories(server, bFilterDeleted);
        }
    }
}
