/*
 * Validates a restore path against the workspace path. On failure it shows the error and leaves
 * the dialog open; only on success does it close the dialog.
 */
namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class GetRestorePathValidation
    {
        public static void Validation(
            string wkPath,
            GetRestorePathData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string errorMessage;

            if (!ValidateRestorePath.Check(wkPath, data.Path, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            dialog.CloseDialog();
        }
    }
}
