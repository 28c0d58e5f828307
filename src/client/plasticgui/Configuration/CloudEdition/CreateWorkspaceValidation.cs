/*
 * Validates create-workspace input field by field. The repository must be non-empty, and the
 * workspace name and path must pass InputValidator, which writes its messages straight into the
 * result.
 */
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class CreateWorkspaceValidation
    {
        public static CreateWorkspaceValidationResult ValidateInput(WorkspaceCreationData creationData)
        {
            CreateWorkspaceValidationResult result = new CreateWorkspaceValidationResult();

            // Starts valid, and each failing check clears IsOk. Every check runs, so all messages
            // are collected at once instead of stopping at the first failure.
            result.IsOk = true;

            if (string.IsNullOrEmpty(creationData.Repository))
            {
                result.RepositoryNameValidationError = PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryNameEmpty);
                result.IsOk = false;
            }

            if (!InputValidator.IsValidWorkspaceName(
                    creationData.WkName,
                    out result.WorkspaceNameValidationError))
            {
                result.IsOk = false;
            }

            if (!InputValidator.IsValidWorkspacePath(
                    creationData.WkPath,
                    out result.WorkspacePathValidationError))
            {
                result.IsOk = false;
            }

            return result;
        }
    }
}
