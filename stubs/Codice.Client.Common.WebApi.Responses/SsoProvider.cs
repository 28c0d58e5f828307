// Stand-in for SsoProvider of the client core's web API (Codice.Client.Common.WebApi.Responses): a sign-in provider of an organization.
namespace Codice.Client.Common.WebApi.Responses
{
    public class SsoProvider
    {
        public string UrlAction;
    }
}
