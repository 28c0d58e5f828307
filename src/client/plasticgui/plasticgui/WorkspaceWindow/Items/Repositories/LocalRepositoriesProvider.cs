/*
 * Lists repositories through the Plastic API for the given server, or through the overload that
 * takes no server when it is null or empty.
 */
using System.Collections;

using static PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class LocalRepositoriesProvider : IRepositoriesProvider
    {
        IList IRepositoriesProvider.GetRepositories(string server, bool bFilterDeleted)
        {
            if (string.IsNullOrEmpty(server))
                return API.GetAllRepositories(bFilterDeleted);

            return API.GetAllRepositories(server, bFilterDeleted);
        }
    }
}
