/*
 * Carries the encrypted password between the encryption configuration dialog and its validation.
 * Result starts as false.
 */
namespace PlasticGui
{
    public class EncryptionConfigurationDialogData
    {
        public bool Result;
        public string EncryptedPassword;

        public EncryptionConfigurationDialogData(string encryptedPassword)
        {
            Result = false;
            EncryptedPassword = encryptedPassword;
        }
    }
}
