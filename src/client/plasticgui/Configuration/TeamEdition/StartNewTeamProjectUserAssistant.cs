/*
 * Proposes a repository spec and a workspace name and path for the new team project dialog.
 * RepositoryChanged stores the repository name and passes it to a
 * CreateWorkspaceDialogUserAssistant, which derives the workspace proposals.
 */
using Codice.CM.Common;

namespace PlasticGui.Configuration.TeamEdition
{
    public class StartNewTeamProjectUserAssistant
    {
        public StartNewTeamProjectUserAssistant(string defaultWorkspace, WorkspaceInfo[] wkList, string repositoryServer)
        {
            mCreateWorkspaceUserAssistant = CreateWorkspaceDialogUserAssistant.
                ForWkPathAndName(defaultWorkspace, wkList);

            mRepositoryServer = repositoryServer;
        }

        /// <summary>
        /// Returns the last repository passed to RepositoryChanged, or null before the first call.
        /// </summary>
        public string GetProposedCloudRepositoryName()
        {
            return mProposedRepository;
        }

        /// <summary>
        /// Formats name@server; for example, "game" and "localhost:8087" give
        /// "game@localhost:8087". Before any RepositoryChanged call the name part is empty.
        /// </summary>
        public string GetProposedRepositorySpec()
        {
            return string.Format(
                "{0}@{1}",
                mProposedRepository,
                mRepositoryServer);
        }

        public void RepositoryChanged(string repository, string workspaceName, string workspacePath)
        {
            mProposedRepository = repository;

            mCreateWorkspaceUserAssistant.RepositoryChanged(
                mProposedRepository,
                workspaceName,
                workspacePath);
        }

        public string GetProposedWorkspaceName()
        {
            return mCreateWorkspaceUserAssistant.GetProposedWorkspaceName();
        }

        public string GetProposedWorkspacePath()
        {
            return mCreateWorkspaceUserAssistant.GetProposedWorkspacePath();
        }

        string mProposedRepository;
        string mRepositoryServer;
        CreateWorkspaceDialogUserAssistant mCreateWorkspaceUserAssistant;
    }
}
