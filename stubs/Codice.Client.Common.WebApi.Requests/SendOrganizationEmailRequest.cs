// Stand-in for SendOrganizationEmailRequest of the client core's web API (Codice.Client.Common.WebApi.Requests).
namespace Codice.Client.Common.WebApi.Requests
{
    public class SendOrganizationEmailRequest
    {
        public string Email;
    }
}
