/*
 * Builds the sorted project list for a server, where each project groups its repositories and
 * their workspaces, and looks up the project repository behind a repository spec. ForServer
 * fetches every repository and hands them to the project list builder, with a display alias for
 * genesis org id servers. It then sorts the repositories inside each project and the projects
 * themselves. Credential prompting and the saving of empty credentials are turned off for the call
 * and turned back on in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Connection;
using static Codice.Client.Common.Connection.AskCredentialsToUser;

namespace PlasticGui.WorkspaceWindow.Home
{
    public class ProjectInfo
    {
        public RepositoryInfo ProjectRepository;

        public static RepositoryInfo ForRepSpec(RepositorySpec repSpec)
        {
            string projectName = CloudProjectRepository.
                GetProjectName(repSpec.Name);

            return ForProject(projectName, repSpec.Server);
        }

        /// <summary>
        /// Empty names give null; otherwise the server's project-type repositories are fetched on
        /// every call, and the first with an exactly equal name is returned, or null if none
        /// matches.
        /// </summary>
        public static RepositoryInfo ForProject(string projectName, string server)
        {
            if (string.IsNullOrEmpty(projectName))
            {
                return null;
            }

            List<RepositoryInfo> repositories = PlasticGui.Plastic.API.GetAllRepositories(
                server,
                true, RepositoryType.Project);

            return repositories.Find(project => project.Name.Equals(projectName));
        }

        public bool IsDefaultProject
        {
            get { return ProjectRepository.Equals(DefaultProjectRepository); }
        }

        /// <summary>
        /// Two projects are equal when their project repositories are equal; a null
        /// ProjectRepository makes this and GetHashCode throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var project = (ProjectInfo)obj;

            return ProjectRepository.Equals(project.ProjectRepository);
        }

        public override int GetHashCode()
        {
            return ProjectRepository.GetHashCode();
        }

        public List<RepositoryWithWorkspaces> Repositories =
            new List<RepositoryWithWorkspaces>();

        public static RepositoryInfo AllProjectsRepository = new RepositoryInfo(
            new RepId(0), "All projects", string.Empty,
            new System.Guid("{e11e65e3-654b-45c6-9b80-e3f2e0591dc4}"),
            RepositoryType.Project);

        public static RepositoryInfo DefaultProjectRepository = new RepositoryInfo(
            new RepId(0), "Default", string.Empty,
            new System.Guid("{273f4b34-e809-4188-b670-aec5db2ee9f5}"),
            RepositoryType.Project);

        public static ProjectInfo AllProjects = new ProjectInfo
        {
            ProjectRepository = AllProjectsRepository
        };
    }

    public static class GetProjectsAndRepositories
    {
        public static List<ProjectInfo> ForServer(
            string server, bool askForCredentials, bool filterDeleted)
        {
            IGui askHandler = null;

            // The finally block resets this flag to true, not to whatever value it held before the
            // call.
            PlasticMethodExceptionHandling.SaveEmptyCredentias = false;

            // The current handler is saved and cleared only when prompting is unwanted, and the
            // finally block checks the same condition before restoring it.
            if (!askForCredentials)
            {
                askHandler = PlasticMethodExceptionHandling.GetCredentialsHandler();
                PlasticMethodExceptionHandling.InitializeAskCredentialsUi(null);
            }

            try
            {
                List<RepositoryInfo> repositories =
                    PlasticGui.Plastic.API.GetAllRepositories(server, filterDeleted);

                List<ProjectInfo> projects =
                    BuildProjectList.FromRepositoryList(repositories, GetServerAlias(server));

                return SortProjects(projects);
            }
            finally
            {
                if (!askForCredentials)
                    PlasticMethodExceptionHandling.InitializeAskCredentialsUi(askHandler);

                PlasticMethodExceptionHandling.SaveEmptyCredentias = true;
            }
        }

        static List<ProjectInfo> SortProjects(List<ProjectInfo> projects)
        {
            foreach (ProjectInfo project in projects)
            {
                // Repositories that have workspaces come first, because true sorts above false in
                // descending order; ties are then ordered by RepositoryNameComparer.
                project.Repositories = project.Repositories.
                    OrderByDescending(x => x.Workspaces.Count > 0).
                    ThenBy(x => x.RepInfo, new RepositoryNameComparer()).ToList();
            }

            List<ProjectInfo> result = projects.
                OrderBy(project => project.ProjectRepository.Name).
                ToList();

            return result;
        }

        static string GetServerAlias(string server)
        {
            // Non-genesis servers get no alias, so the builder receives null.
            if (!CloudServer.IsGenesisOrgId(server))
                return null;

            return ResolveServer.ToDisplayString(server);
        }
    }
}
