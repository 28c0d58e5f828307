/*
 * Checks a login form locally and fills in one error per field. Both fields are always checked, so
 * the user and password errors can be reported together.
 */
using Codice.Utils;

namespace PlasticGui.Configuration.CloudEdition.Welcome
{
    public static class ValidateEmailAndPassword
    {
        public class ValidationResult
        {
            public string UserError;
            public string PasswordError;
        }

        public static bool IsValid(string user, string clearPassword, out ValidationResult errors)
        {
            errors = new ValidationResult();

            bool bIsValid = true;

            // A missing or whitespace-only user gets "enter user name". Any other value must pass
            // the email check.
            if (string.IsNullOrWhiteSpace(user))
            {
                errors.UserError = PlasticLocalization.GetString(PlasticLocalization.Name.EnterUserName);
                bIsValid = false;
            }

            if (!string.IsNullOrWhiteSpace(user))
            {
                if (!EmailAddressValidator.IsValidEmail(user))
                {
                    errors.UserError = PlasticLocalization.GetString(PlasticLocalization.Name.EnterValidEmailAddress);
                    bIsValid = false;
                }
            }

            // The password is only checked for null or empty, so a password of spaces is accepted.
            if (string.IsNullOrEmpty(clearPassword))
            {
                errors.PasswordError = PlasticLocalization.GetString(PlasticLocalization.Name.EnterPassword);
                bIsValid = false;
            }

            return bIsValid;
        }
    }
}
