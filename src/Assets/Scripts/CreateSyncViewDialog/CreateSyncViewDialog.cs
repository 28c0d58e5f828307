/*
 * Declares a check of whether a repository exists, given its spec as a string.
 */
namespace PlasticGui.CreateSyncViewDialog
{
    public interface IRepositoryChecker
    {
        bool RepositoryExists(string repositorySpec);
    }
}
