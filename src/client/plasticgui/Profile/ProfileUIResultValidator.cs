/*
 * Walks a result tree depth first and stops at the first invalid value, returning false with a
 * localized message. Only int and email inputs are checked, so every other entry passes.
 */
using System.Collections.Generic;

using WebAdmin.WebApi.Controllers.ConfigUi;

namespace PlasticGui.Profile
{
    public static class ProfileUIResultValidator
    {
        public static bool IsValid(List<object> uiResultEntries, out string errorMessage)
        {
            foreach (object uiResult in uiResultEntries)
            {
                // An invalid nested group returns at once, and the message set by the recursive
                // call is passed out unchanged.
                if (uiResult is GroupResult &&
                    !IsValid(((GroupResult)uiResult).Items, out errorMessage))
                    return false;

                if (!ConfigUIResultValidator.IsInputType(uiResult))
                    continue;

                InputResult inputResult = (InputResult)uiResult;

                if (ConfigUIResultValidator.IsInputIntType(inputResult))
                {
                    if (ConfigUIResultValidator.IsIntValid(inputResult))
                        continue;

                    errorMessage = PlasticLocalization.GetString(
                        PlasticLocalization.Name.EnterValidIntValue);
                    return false;
                }

                if (ConfigUIResultValidator.IsInputEmailType(inputResult))
                {
                    if (ConfigUIResultValidator.IsEmailValid(inputResult))
                        continue;

                    errorMessage = PlasticLocalization.GetString(
                        PlasticLocalization.Name.EnterValidEmailAddress);
                    return false;
                }
            }

            // errorMessage is null whenever the result is true.
            errorMessage = null;
            return true;
        }
    }
}
