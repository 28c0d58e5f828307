/*
 * Closes the encryption configuration dialog only when a non-empty password was entered, and
 * otherwise shows a localized error.
 */
using Codice.Utils;

namespace PlasticGui
{
    public static class EncryptionConfigurationDialogValidation
    {
        public static void AsyncValidation(
            EncryptionConfigurationDialogData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            if (IsEmptyPassword(data.EncryptedPassword))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ProvidePassword));
                return;
            }

            dialog.CloseDialog();
        }

        static bool IsEmptyPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return true;

            // A value equal to the encrypted form of an empty string also counts as empty, because
            // the data holds only the encrypted password.
            return password == CryptoServices.GetEncryptedPassword(string.Empty);
        }
    }
}
