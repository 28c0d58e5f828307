/*
 * Groups repositories into projects for the home view, and gives each repository the workspaces
 * that point at it. FromRepositoryList first builds one lookup of all known workspaces, keyed by
 * repository spec. It then makes a project for each non-deleted repository of type Project and
 * attaches every Rep-type repository whose name lies under that project's name. When no such
 * project exists, all Rep-type repositories go into a single default project instead. Workspace
 * matching for each repository goes through GetMatchingWorkspaces.For with the shared lookup.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class BuildProjectList
    {
        public static List<ProjectInfo> FromRepositoryList(
            List<RepositoryInfo> repositoryInfos,
            string serverAlias)
        {
            List<ProjectInfo> projectList = new List<ProjectInfo>();

            // Built once per call, so each repository's workspace match is a dictionary lookup
            // instead of another GetAllWorkspaces query.
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> workspacesCache =
                GetWorkspacesCache();

            if (repositoryInfos == null)
                return projectList;

            foreach (RepositoryInfo repInfo in repositoryInfos)
            {
                if (repInfo.Type != RepositoryType.Project)
                    continue;

                if (RepositoryInfo.IsDeleted(repInfo))
                    continue;

                projectList.Add(new ProjectInfo {
                    ProjectRepository = repInfo });
            }

            // Only non-deleted Project-type repositories count here. A server with plain
            // repositories and no projects therefore still gets one default project that holds
            // them.
            if (projectList.Count == 0)
            {
                projectList.Add(BuildDefaultProject(
                    repositoryInfos, workspacesCache, serverAlias));
                return projectList;
            }

            foreach (RepositoryInfo repInfo in repositoryInfos)
            {
                if (repInfo.Type != RepositoryType.Rep)
                    continue;

                // The loop does not stop at the first hit: every project whose name plus '/'
                // prefixes the repository name receives it. The slash keeps a project named "game"
                // from claiming "gameplay/x", while "game/art" still matches.
                foreach (ProjectInfo projectInfo in projectList)
                {
                    if (RepositoryInfo.GetRepoCleanNameIfDeleted(repInfo).StartsWith(
                        projectInfo.ProjectRepository.Name + '/'))
                    {
                        projectInfo.Repositories.Add(
                            new RepositoryWithWorkspaces
                            {
                                RepInfo = repInfo,
                                Workspaces = GetMatchingWorkspaces.For(
                                    repInfo, serverAlias, workspacesCache)
                            });
                    }
                }
            }

            return projectList;
        }

        static ProjectInfo BuildDefaultProject(
            List<RepositoryInfo> repositoryInfos,
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> workspacesCache,
            string serverAlias)
        {
            List<RepositoryWithWorkspaces> repsWithWorkspaces =
                new List<RepositoryWithWorkspaces>();

            foreach (RepositoryInfo repInfo in repositoryInfos)
            {
                if (repInfo.Type != RepositoryType.Rep)
                    continue;

                repsWithWorkspaces.Add(new RepositoryWithWorkspaces
                {
                    RepInfo = repInfo,
                    Workspaces = GetMatchingWorkspaces.For(
                        repInfo, serverAlias, workspacesCache)
                });
            }

            return new ProjectInfo
            {
                ProjectRepository = ProjectInfo.DefaultProjectRepository,
                Repositories = repsWithWorkspaces
            };
        }

        /// <summary>
        /// Workspaces without a RepSpec are left out, and the rest are grouped into one list per
        /// spec in GetAllWorkspaces order. A null result from the API gives an empty map.
        /// </summary>
        static Dictionary<RepositorySpec, List<WorkspaceGuiEntry>> GetWorkspacesCache()
        {
            Dictionary<RepositorySpec, List<WorkspaceGuiEntry>>
                workspacesByRepSpec =
                new Dictionary<RepositorySpec, List<WorkspaceGuiEntry>>();

            List<WorkspaceGuiEntry> allWorkspaces = Plastic.API.GetAllWorkspaces();

            if (allWorkspaces == null)
                return workspacesByRepSpec;

            foreach (WorkspaceGuiEntry workspace in allWorkspaces)
            {
                if (workspace.RepSpec == null)
                    continue;

                if (!workspacesByRepSpec.ContainsKey(workspace.RepSpec))
                    workspacesByRepSpec[workspace.RepSpec] = 
                        new List<WorkspaceGuiEntry>();

                workspacesByRepSpec[workspace.RepSpec].Add(workspace);
            }

            return workspacesByRepSpec;
        }
    }
}
