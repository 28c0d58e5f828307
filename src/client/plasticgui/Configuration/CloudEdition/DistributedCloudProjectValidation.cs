/*
 * Validates the distributed cloud project input. Both repository names go through the same
 * repository name check, each with its own localized field prompt, and the workspace name and path
 * go through the workspace checks. Every check runs regardless of earlier failures, each clearing
 * IsOk and filling its own message field, so GetErrorString can show all problems together.
 */
namespace PlasticGui.Configuration.CloudEdition
{
    public static class DistributedCloudProjectValidation
    {
        public static CloudProjectValidationResult ValidateInput(
            CloudProjectCreationData creationData)
        {
            CloudProjectValidationResult result = new CloudProjectValidationResult();
            result.IsOk = true;

            if (!InputValidator.IsValidRepositoryName(
                 creationData.CloudRepositoryName,
                 PlasticLocalization.GetString(PlasticLocalization.Name.EnterCloudRepository),
                 out result.CloudRepositoryValidationError))
            {
                result.IsOk = false;
            }

            if (!InputValidator.IsValidRepositoryName(
                    creationData.LocalRepositoryName,
                    PlasticLocalization.GetString(PlasticLocalization.Name.EnterLocalRepository),
                    out result.LocalRepositoryNameValidationError))
            {
                result.IsOk = false;
            }

            if (!InputValidator.IsValidWorkspaceName(
                    creationData.WorkspaceName,
                    out result.WorkspaceNameValidationError))
            {
                result.IsOk = false;
            }

            if (!InputValidator.IsValidWorkspacePath(
                    creationData.WorkspacePath,
                    out result.WorkspacePathValidationError))
            {
                result.IsOk = false;
            }

            // The sync view name is not checked here; DistributedCloudProjectActions checks it
            // before creating anything.
            return result;
        }
    }
}
