// Stand-in for SsoProvidersResponse of the client core's web API (Codice.Client.Common.WebApi.Responses).
using System.Collections.Generic;

namespace Codice.Client.Common.WebApi.Responses
{
    public class SsoProvidersResponse : ErrorResponse
    {
        public List<SsoProvider> SSOProviders = new List<SsoProvider>();
    }
}
