/*
 * Proposes values for the distributed cloud project dialog as the user edits it. The cloud
 * repository field drives the others: its parsed spec sets the cloud server, and the local
 * repository name follows the cloud repository name until the user types a different one. Each
 * change of local repository also recomputes a sync view name from a localized template, checked
 * against the known sync views. Workspace name and path proposals are delegated to a
 * CreateWorkspaceDialogUserAssistant.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

using PlasticGui.WorkspaceWindow.Sync;

namespace PlasticGui.Configuration.CloudEdition
{
    public class DistributedCloudProjectUserAssistant
    {
        public DistributedCloudProjectUserAssistant(string defaultWorkspace, WorkspaceInfo[] wkList, List<SyncView> syncViews)
        {
            mCreateWorkspaceUserAssistant = CreateWorkspaceDialogUserAssistant.
                ForWkPathAndName(defaultWorkspace, wkList);
            mSyncViews = syncViews;
        }

        /// <summary>
        /// Precedence: the server parsed from the cloud repository field comes first, then the one
        /// given to SetCloudServer, then a name built from fixed organization and cloud parts.
        /// </summary>
        public string GetCloudServer()
        {
            if (!string.IsNullOrEmpty(mUserDefinedCloudServer))
                return mUserDefinedCloudServer;

            if (!string.IsNullOrEmpty(mCloudServer))
                return mCloudServer;

            return CloudServer.BuildFullyQualifiedName("yourorganization", "cloud");
        }

        public string GetCloudRepository()
        {
            return mLastCloudRepository;
        }

        public void SetCloudServer(string cloudServer)
        {
            mCloudServer = cloudServer;
        }

        public string GetProposedLocalRepositoryName()
        {
            return mProposedLocalRepository;
        }

        public string GetProposedLocalRepositorySpec()
        {
            return string.Format(
                "{0}@{1}",
                mProposedLocalRepository,
                "local");
        }

        public string GetProposedWorkspaceName()
        {
            return mCreateWorkspaceUserAssistant.GetProposedWorkspaceName();
        }

        public string GetProposedWorkspacePath()
        {
            return mCreateWorkspaceUserAssistant.GetProposedWorkspacePath();
        }

        public string GetProposedSyncViewName()
        {
            return mProposedSyncViewName;
        }

        public void CloudRepositoryChanged(
            string cloudRepository,
            string localRepository,
            string workspaceName,
            string workspacePath,
            IUnityOrgResolver unityOrgResolver)
        {
            // The server parsed from what the user typed is stored as the user-defined server,
            // which overrides any SetCloudServer value in GetCloudServer.
            RepositorySpec cloudRepositorySpec = mSpecGenerator.GenRepositorySpec(
                false, cloudRepository, unityOrgResolver);

            mUserDefinedCloudServer = cloudRepositorySpec.Server;

            // Example: with last cloud repository "game" and local field "mygame", the user edited
            // the local name, so "mygame" is kept and the workspace proposals are left alone. With
            // the local field still "game" or empty, the local name follows the new cloud name
            // below.
            if (IsLocalRepositoryEditedByUser(mLastCloudRepository, localRepository))
            {
                mLastCloudRepository = cloudRepositorySpec.Name;
                mProposedLocalRepository = localRepository;

                mProposedSyncViewName =
                    SyncViewNameChecker.GetNonExistingSyncViewName(
                        GetSyncViewName(mProposedLocalRepository),
                        mSyncViews);

                return;
            }

            // Not edited: the local repository name tracks the cloud name, and the workspace
            // proposals are refreshed from it.
            mLastCloudRepository = cloudRepositorySpec.Name;

            mProposedLocalRepository = cloudRepositorySpec.Name;

            mProposedSyncViewName = SyncViewNameChecker.GetNonExistingSyncViewName(
                GetSyncViewName(mProposedLocalRepository), mSyncViews);

            mCreateWorkspaceUserAssistant.RepositoryChanged(
                cloudRepositorySpec.Name,
                workspaceName, workspacePath);
        }

        public void LocalRepositoryChanged(
            string localRepository,
            string workspaceName,
            string workspacePath)
        {
            // A direct edit of the local name is taken as is; CloudRepositoryChanged later keeps
            // it because it no longer matches mLastCloudRepository.
            mProposedLocalRepository = localRepository;

            mProposedSyncViewName = SyncViewNameChecker.GetNonExistingSyncViewName(
                GetSyncViewName(mProposedLocalRepository),
                mSyncViews);

            mCreateWorkspaceUserAssistant.RepositoryChanged(
                localRepository, workspaceName, workspacePath);
        }

        /// <summary>
        /// An empty local name, or one equal to the last cloud repository, counts as not edited.
        /// </summary>
        static bool IsLocalRepositoryEditedByUser(
            string cloudRepository,
            string localRepository)
        {
            return !string.IsNullOrEmpty(localRepository)
                && localRepository != cloudRepository;
        }

        /// <summary>
        /// The localized template gets the repository name in its {0} slot; the result is only a
        /// base name that GetNonExistingSyncViewName receives together with the known sync views.
        /// </summary>
        string GetSyncViewName(string repositoryName)
        {
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.SyncFromLocalToCloudViewName),
                repositoryName);
        }

        /// <summary>
        /// Cloud repository name from the last CloudRepositoryChanged, null until then; it is
        /// compared with the local name to detect user edits.
        /// </summary>
        string mLastCloudRepository;
        string mProposedLocalRepository;
        string mProposedSyncViewName;
        string mUserDefinedCloudServer;
        string mCloudServer;
        readonly List<SyncView> mSyncViews;
        readonly CreateWorkspaceDialogUserAssistant mCreateWorkspaceUserAssistant;
        readonly SpecGenerator mSpecGenerator = new SpecGenerator();
    }
}
