/*
 * Carries the repository name and server for creating a repository, with a Result flag that starts
 * false.
 */
namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public struct RepositoryCreationData
    {
        public bool Result;

        public string RepName;
        public string ServerName;

        public RepositoryCreationData(string repName, string serverName)
        {
            Result = false;

            RepName = repName;
            ServerName = serverName;
        }
    }
}
