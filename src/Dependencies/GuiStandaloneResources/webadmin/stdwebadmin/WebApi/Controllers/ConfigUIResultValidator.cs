/*
 * Validation checks applied to input results before they are saved. Empty or null values pass both
 * checks, so optional fields can stay blank. Int values must parse with int.TryParse, so text
 * outside the Int32 range, such as "3000000000", fails; email values go to EmailAddressValidator.
 */
using Codice.Utils;

using ConfigUiInput = WebAdmin.WebApi.Controllers.ConfigUi.Input;

namespace WebAdmin.WebApi.Controllers.ConfigUi
{
    public static class ConfigUIResultValidator
    {
        public static bool IsIntValid(InputResult inputResult)
        {
            if (string.IsNullOrEmpty(inputResult.Value))
                return true;

            int intValue;
            return int.TryParse(inputResult.Value, out intValue);
        }

        public static bool IsEmailValid(InputResult inputResult)
        {
            if (string.IsNullOrEmpty(inputResult.Value))
                return true;

            return EmailAddressValidator.IsValidEmail(inputResult.Value);
        }

        public static bool IsInputType(object uiResultEntry)
        {
            return uiResultEntry is InputResult;
        }

        public static bool IsInputIntType(InputResult inputResult)
        {
            return inputResult.InputType == ConfigUiInput.Type.Int;
        }

        public static bool IsInputEmailType(InputResult inputResult)
        {
            return inputResult.InputType == ConfigUiInput.Type.Email;
        }
    }
}
