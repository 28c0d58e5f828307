/*
 * Builds the display name of a repository relative to a selected project, dropping the project
 * prefix and marking deleted repositories with a localized suffix.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public static class GetRepNameWithoutProject
    {
        public static string ForRepositoryInfo(
            RepositoryInfo repository,
            bool isDeleted,
            string selectedProject)
        {
            string result = isDeleted ?
                RepositoryInfo.GetDeletedRepoCleanName(repository) : repository.Name;

            // For example, project game and name game/assets give assets, while gameplay/x stays
            // whole because the prefix must be followed by a slash.
            if (!string.IsNullOrEmpty(selectedProject) && result.StartsWith(selectedProject + "/"))
                result = result.Substring(selectedProject.Length + 1);

            if (isDeleted)
                return string.Format("{0} ({1})", result,
                    PlasticLocalization.GetString(PlasticLocalization.Name.Deleted));

            return result;
        }
    }
}
