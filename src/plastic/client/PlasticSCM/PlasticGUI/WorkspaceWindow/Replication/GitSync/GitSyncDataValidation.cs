/*
 * Validates GitSyncData before a sync starts. The only rule is a non-empty GitUrl; otherwise an
 * error is shown through the progress controls and false is returned.
 */
namespace PlasticGui.WorkspaceWindow.Replication.GitSync
{
    public static class GitSyncDataValidation
    {
        public static bool Validate(GitSyncData data, IProgressControls progressControls)
        {
            // Both null and "" fail this check, while a whitespace-only URL passes.
            if (string.IsNullOrEmpty(data.GitUrl))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.GitRepositoryCannotBeEmpty));
                return false;
            }

            return true;
        }
    }
}
