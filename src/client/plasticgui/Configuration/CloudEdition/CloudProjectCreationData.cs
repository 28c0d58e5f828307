/*
 * Carries the values entered for a distributed cloud project from the dialog to validation and to
 * DistributedCloudProjectActions. It is a struct with public mutable fields, so each copy passed
 * to a method is independent. It also turns the cloud repository name and server into a repository
 * spec and names the server used for the local repository.
 */
using Codice.CM.Common;

namespace PlasticGui.Configuration.CloudEdition
{
    public struct CloudProjectCreationData
    {
        public string CloudServer;
        public string CloudRepositoryName;
        public string LocalRepositoryName;
        public string WorkspaceName;
        public string WorkspacePath;
        public bool IsDynamicWorkspace;
        public bool CreateSyncView;
        public string SyncViewName;

        public CloudProjectCreationData(
            string cloudServer,
            string cloudRepositoryName,
            string localRepositoryName,
            string workspaceName,
            string workspacePath,
            bool isDynamicWorkspace,
            bool createSyncView,
            string syncViewName)
        {
            CloudServer = cloudServer;
            CloudRepositoryName = cloudRepositoryName;
            LocalRepositoryName = localRepositoryName;
            WorkspaceName = workspaceName;
            WorkspacePath = workspacePath;
            IsDynamicWorkspace = isDynamicWorkspace;
            CreateSyncView = createSyncView;
            SyncViewName = syncViewName;
        }

        /// <summary>
        /// Combines CloudRepositoryName with CloudServer; DistributedCloudProjectActions uses it to
        /// look up the cloud repository before anything is created.
        /// </summary>
        internal RepositorySpec GetCloudRepositorySpec()
        {
            return RepositorySpec.BuildFromNameAndResolvedServer(CloudRepositoryName, CloudServer);
        }

        /// <summary>
        /// Always "local": the local repository and its existence check both target this server.
        /// </summary>
        public string GetLocalServerSpec()
        {
            return "local";
        }
    }
}
