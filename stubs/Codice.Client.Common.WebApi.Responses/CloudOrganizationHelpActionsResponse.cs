// Stand-in for CloudOrganizationHelpActionsResponse of the client core's web API (Codice.Client.Common.WebApi.Responses):
// the actions the notification bar offers for a cloud organization.
namespace Codice.Client.Common.WebApi.Responses
{
    public class CloudOrganizationHelpActionsResponse : ErrorResponse
    {
        public class HelpAction
        {
            public string Message;
            public string Url;
        }

        public HelpAction Subscription;
        public HelpAction Contact;
    }
}
