// Stand-in for WelcomePageResponse of the client core's web API (Codice.Client.Common.WebApi.Responses).
namespace Codice.Client.Common.WebApi.Responses
{
    public class WelcomePageResponse : ErrorResponse
    {
        public string Url;
    }
}
