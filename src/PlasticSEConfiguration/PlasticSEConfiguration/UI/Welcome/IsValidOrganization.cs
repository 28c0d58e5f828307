/*
 * Checks whether an organization name can be used. It validates locally first, then asks the web
 * API on a background thread, optionally under the caller's credentials. The outcome goes to
 * exactly one notify method: available, already taken, invalid locally, or another server error.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.CM.Common.WebApi;

namespace PlasticGui.Configuration.CloudEdition.Welcome
{
    public static class IsValidOrganization
    {
        public interface INotify
        {
            void OrganizationAvailable(string organizationName);
            void OrganizationUnavailable(string organizationName);
            void ValidationFailed(string validationResult);
            void Error(string organizationName, string message);
        }

        public static void Run(
            string organizationName,
            string user,
            string accessToken,
            IPlasticWebRestApi restApi,
            INotify notify)
        {
            string validationResult;
            // Local validation failures are reported synchronously and no request is made.
            if (!ValidateData.IsValid(organizationName, out validationResult))
            {
                notify.ValidationFailed(validationResult);
                return;
            }

            IsValidOrganizationNameResponse isValidOrganizationResponse = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Credentials are set only when a user is given. The finally block resets the
                    // token with SetToken(null) whether or not the request throws.
                    bool doInitSettings = !string.IsNullOrEmpty(user);

                    try
                    {
                        if (doInitSettings)
                            restApi.SetToken(BuildWebApiBasicCredentials.FromUserPassword(user, accessToken));

                        isValidOrganizationResponse = restApi.IsValidOrganization(organizationName);
                    }
                    finally
                    {
                        if (doInitSettings)
                            restApi.SetToken(null);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (isValidOrganizationResponse.Error != null)
                    {
                        // This error code means the name is taken, which is a normal answer rather
                        // than a failure.
                        if (isValidOrganizationResponse.Error.ErrorCode == "OrganizationAlreadyExists")
                        {
                            notify.OrganizationUnavailable(organizationName);
                            return;
                        }

                        notify.Error(organizationName, isValidOrganizationResponse.Error.Message);
                        return;
                    }

                    notify.OrganizationAvailable(organizationName);
                }
            );
        }

        public static class ValidateData
        {
            /// <summary>
            /// Accepts any name of at least three characters. Example: "ab" is too short, while
            /// "abc" and even "   " pass, because there is no whitespace or character check here.
            /// </summary>
            public static bool IsValid(string organizationName, out string error)
            {
                error = null;
                if (string.IsNullOrEmpty(organizationName))
                {
                    error = PlasticLocalization.GetString(PlasticLocalization.Name.EnterOrganizationName);
                    return false;
                }

                if (organizationName.Length < 3)
                {
                    error = PlasticLocalization.GetString(PlasticLocalization.Name.OrganizationNameTooShort);
                    return false;
                }

                return true;
            }
        }
    }
}
