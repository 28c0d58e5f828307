/*
 * Holds the input of the combined create repository and workspace dialog and splits it into
 * separate repository and workspace creation records, carrying the Result flag into both.
 */
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public struct RepositoryAndWorkspaceCreationData
    {
        /// <summary>
        /// The constructor sets this to false, and both conversions copy its current value.
        /// </summary>
        public bool Result;

        public string RepName;
        public string ServerName;

        public string WkName;
        public string WkPath;

        public bool CreateWorkspace;
        public bool MakeWorkspaceDynamic;

        public RepositoryAndWorkspaceCreationData(
            string repName, string serverName,
            string wkName, string wkPath,
            bool createWorkspace,
            bool makeWorkspaceDynamic)
        {
            Result = false;

            RepName = repName;
            ServerName = serverName;

            WkName = wkName;
            WkPath = wkPath;
            CreateWorkspace = createWorkspace;
            MakeWorkspaceDynamic = makeWorkspaceDynamic;
        }

        public RepositoryCreationData ToRepositoryCreationData()
        {
            return new RepositoryCreationData(RepName, ServerName) { Result = Result };
        }

        public WorkspaceCreationData ToWorkspaceCreationData(bool isGluon)
        {
            // The workspace targets the repository as name@server; for example, proj on host:8087
            // gives proj@host:8087.
            return new WorkspaceCreationData(WkName, WkPath,
                RepName + "@" + ServerName, isGluon, MakeWorkspaceDynamic) { Result = Result };
        }
    }
}
