/*
 * Checks the credentials dialog, user first and then password. An empty value shows a localized
 * error through the progress controls and leaves the dialog open. The dialog closes only when both
 * values are non-empty.
 */
namespace PlasticGui
{
    public static class CredentialsDialogValidation
    {
        public static void Validate(
            string user, string password,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            if (string.IsNullOrEmpty(user))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ProvideUserName));
                return;
            }

            if (string.IsNullOrEmpty(password))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ProvidePassword));
                return;
            }

            dialog.CloseDialog();
        }
    }
}
