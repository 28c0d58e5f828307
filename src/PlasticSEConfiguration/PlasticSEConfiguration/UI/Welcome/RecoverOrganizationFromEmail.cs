/*
 * Asks the web API to email the organizations linked to an address. The address is checked locally
 * first, then the request is sent on a background thread, and the result is reported through
 * notify.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Requests;
using Codice.Client.Common.WebApi.Responses;
using Codice.Utils;

namespace PlasticGui.Configuration.CloudEdition.Welcome
{
    public class RecoverOrganizationFromEmail
    {
        public interface INotify
        {
            void EmailSent(string email);
            void Error(string message);
        }

        public static void Run(
            string email,
            IPlasticWebRestApi restApi,
            IProgressControls progressControls,
            INotify notify)
        {
            // Validation runs on the untrimmed input. The trimmed address is what is sent and
            // reported back.
            if (!EmailAddressValidator.IsValidEmail(email))
            {
                notify.Error(PlasticLocalization.GetString(PlasticLocalization.Name.EnterValidEmailAddress));
                return;
            }

            email = email.Trim();

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.SendingEmail));

            EmailResponse emailResponse = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    SendOrganizationEmailRequest emailRequest = new SendOrganizationEmailRequest();
                    emailRequest.Email = email;

                    emailResponse = restApi.SendOrganizationsEmail(emailRequest);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (emailResponse.Error != null)
                    {
                        // The server's error details are replaced by a generic localized message.
                        notify.Error(PlasticLocalization.GetString(PlasticLocalization.Name.EmailNotSent));
                        return;
                    }

                    notify.EmailSent(email);
                }
            );
        }
    }
}
