/*
 * Holds the repository name, workspace name and workspace path for a team project.
 */
namespace PlasticGui.Configuration.TeamEdition
{
    public struct TeamProjectCreationData
    {
        public string RepositoryName;
        public string WorkspaceName;
        public string WorkspacePath;
    }
}
