/*
 * Validates new team project input: repository name, workspace name and workspace path each go
 * through InputValidator, which writes its message straight into the matching result field. All
 * three checks run, and any failure clears IsOk, so the dialog can show every problem at once.
 */
namespace PlasticGui.Configuration.TeamEdition
{
    public static class StartNewTeamProjectValidation
    {
        public static TeamProjectValidationResult ValidateInput(
            TeamProjectCreationData creationData)
        {
            TeamProjectValidationResult result = new TeamProjectValidationResult();
            result.IsOk = true;

            if (!InputValidator.IsValidRepositoryName(
                    creationData.RepositoryName,
                    out result.RepositoryNameValidationError))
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

            return result;
        }
    }
}
