// Stand-in for IPlasticWebRestApi of the client core (Codice.Client.Common.WebApi), which is not part of this project.
using Codice.Client.Common.WebApi.Requests;
using Codice.Client.Common.WebApi.Responses;

namespace Codice.Client.Common.WebApi
{
    public interface IPlasticWebRestApi
    {
        string GetDefaultCloudAlias();

        void SetToken(string token);

        OrganizationsResponse GetCloudServers(string token);

        AvailableRegionsResponse GetDatacenters();

        WelcomePageResponse GetWelcomePage(string cloudServer);

        IsValidOrganizationNameResponse IsValidOrganization(string organizationName);

        EmailResponse SendOrganizationsEmail(SendOrganizationEmailRequest request);

        SsoProvidersResponse GetSSOProviders(string organization);
    }
}
