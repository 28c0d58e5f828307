/*
 * Builds the user-facing error messages for the cloud and team project creation flows. Four
 * helpers put a localized "cannot create" text for a local repository, cloud repository, workspace
 * or sync view in front of the underlying error. The missing cloud repository message instead
 * formats the repository name into a localized template.
 */
namespace PlasticGui.Configuration.CloudEdition
{
    public static class CloudProjectActions
    {
        /// <summary>
        /// The caller's error is appended after a colon and a space; for example, the error "path
        /// in use" gives "&lt;localized text&gt;: path in use".
        /// </summary>
        public static string CreateLocalRepositoryError(string errorMessage)
        {
            return string.Format(
                "{0}: {1}",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantCreateLocalRepository),
                errorMessage);
        }

        public static string CreateCloudRepositoryError(string errorMessage)
        {
            return string.Format(
                "{0}: {1}",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantCreateCloudRepository),
                errorMessage);
        }

        /// <summary>
        /// Unlike the others there is no separator here: the localized text itself must contain the
        /// {0} slot for the name, or the name is dropped.
        /// </summary>
        public static string CloudRepositoryDoNotExistError(string repositoryName)
        {
            return string.Format(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CloudRepositoryDoNotExist),
                repositoryName);
        }

        public static string CreateWorkspaceError(string errorMessage)
        {
            return string.Format(
                "{0}: {1}",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantCreateWorkspace),
                errorMessage);
        }

        public static string CreateSyncViewError(string errorMessage)
        {
            return string.Format(
                "{0}: {1}",
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.CantCreateSyncView),
                errorMessage);
        }
    }
}
