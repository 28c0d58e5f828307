// Stand-in for IPlasticWebRestApi of the client core (Codice.Client.Common.WebApi), which is not part of this project.
using System.Net;

using Codice.Client.Common.WebApi.Requests;
using Codice.CM.Common;
using Codice.Client.Common.WebApi.Responses;

namespace Codice.Client.Common.WebApi
{
    public interface IPlasticWebRestApi
    {
        string GetDefaultCloudAlias();

        NewVersionResponse GetNewVersion(string currentVersion, Edition edition);

        WebResponse GetWebResponse(string url);
        void SetToken(string token);

        OrganizationsResponse GetCloudServers(string token);

        AvailableRegionsResponse GetDatacenters();

        WelcomePageResponse GetWelcomePage(string cloudServer);

        IsValidOrganizationNameResponse IsValidOrganization(string organizationName);

        EmailResponse SendOrganizationsEmail(SendOrganizationEmailRequest request);

        SsoProvidersResponse GetSSOProviders(string organization);

        CloudOrganizationHelpActionsResponse GetCloudOrganizationHelpActions(
            string cloudServer, string applicationName, string clientVersion, string platform);
    }
}
