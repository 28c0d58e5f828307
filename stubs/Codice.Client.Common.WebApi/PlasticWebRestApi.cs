// Stand-in for the client core's web API client (Codice.Client.Common.WebApi): instead of the product's web
// service it answers from the stand-in server's cloud settings (Codice.CM.Server.CloudSettings) and, for new
// versions, from webrestapi.conf in the configuration folder (newversion=, newversion.versionsbehind=,
// newversion.downloadlink=); it reads only file:// addresses; nothing leaves the machine.
using System;
using System.Net;
using System.Text;

using Codice.CM.Common;
using Codice.CM.Server;
using Codice.Client.Common.WebApi.Requests;
using Codice.Client.Common.WebApi.Responses;
using Codice.Utils;

namespace Codice.Client.Common.WebApi
{
    public class PlasticWebRestApi : IPlasticWebRestApi
    {
        public string GetDefaultCloudAlias()
        {
            return CloudServer.Aliases[0];
        }

        public NewVersionResponse GetNewVersion(string currentVersion, Edition edition)
        {
            string version = ConfigurationManager.GetEntry(CONFIG_FILE, "newversion");
            Version available;
            Version current;

            if (!System.Version.TryParse(version, out available) ||
                !System.Version.TryParse(currentVersion, out current) ||
                available <= current)
                return null;

            string versionsBehind = ConfigurationManager.GetEntry(CONFIG_FILE, "newversion.versionsbehind");

            return new NewVersionResponse
            {
                Version = version,
                VersionsBehind = versionsBehind == null ? 1 : int.Parse(versionsBehind),
                ReleaseDate = DateTime.UtcNow.Date,
                DownloadLink = ConfigurationManager.GetEntry(CONFIG_FILE, "newversion.downloadlink")
            };
        }

        public WebResponse GetWebResponse(string url)
        {
            Uri uri = new Uri(url);

            if (!uri.IsFile)
                throw new NotSupportedException("Only local file addresses are read: " + url);

            return WebRequest.Create(uri).GetResponse();
        }

        const string CONFIG_FILE = "webrestapi.conf";

        public void SetToken(string token)
        {
            mToken = token;
        }

        public OrganizationsResponse GetCloudServers(string token)
        {
            OrganizationsResponse result = new OrganizationsResponse();
            CloudSettings.User user = FindUser(token);

            if (user == null)
            {
                result.Error = BuildError("InvalidCredentials", "The user or the password is not valid.");
                return result;
            }

            result.CloudServers.AddRange(user.Organizations);
            return result;
        }

        public AvailableRegionsResponse GetDatacenters()
        {
            AvailableRegionsResponse result = new AvailableRegionsResponse();

            foreach (string[] region in CloudSettings.Load().Regions)
            {
                AvailableRegion availableRegion = new AvailableRegion();
                availableRegion.Name = region[0];
                availableRegion.DisplayName = region[1];
                result.RegionDetails.Add(availableRegion);
            }

            return result;
        }

        public WelcomePageResponse GetWelcomePage(string cloudServer)
        {
            WelcomePageResponse result = new WelcomePageResponse();
            string webUrl = CloudSettings.Load().WebUrl;

            if (string.IsNullOrEmpty(webUrl))
            {
                result.Error = BuildError("NoWebAddress", "The cloud service has no web address.");
                return result;
            }

            result.Url = webUrl.TrimEnd('/') + "/welcome?organization=" +
                Uri.EscapeDataString(CloudServer.GetOrganizationName(cloudServer));
            return result;
        }

        public IsValidOrganizationNameResponse IsValidOrganization(string organizationName)
        {
            IsValidOrganizationNameResponse result = new IsValidOrganizationNameResponse();

            if (CloudSettings.Load().HasOrganization(organizationName))
                result.Error = BuildError("OrganizationAlreadyExists", string.Format(
                    "The organization '{0}' already exists.", organizationName));

            return result;
        }

        public EmailResponse SendOrganizationsEmail(SendOrganizationEmailRequest request)
        {
            EmailResponse result = new EmailResponse();

            if (CloudSettings.Load().FindUser(request.Email) == null)
                result.Error = BuildError("UserNotFound", string.Format(
                    "There is no user with the email '{0}'.", request.Email));

            return result;
        }

        public SsoProvidersResponse GetSSOProviders(string organization)
        {
            SsoProvidersResponse result = new SsoProvidersResponse();

            foreach (string[] provider in CloudSettings.Load().SsoProviders)
            {
                if (!string.Equals(provider[0], CloudServer.GetOrganizationName(organization),
                        StringComparison.OrdinalIgnoreCase))
                    continue;

                SsoProvider ssoProvider = new SsoProvider();
                ssoProvider.UrlAction = provider[1];
                result.SSOProviders.Add(ssoProvider);
            }

            return result;
        }

        // The subscription and support pages of the organization, under the cloud service's web address.
        public CloudOrganizationHelpActionsResponse GetCloudOrganizationHelpActions(
            string cloudServer, string applicationName, string clientVersion, string platform)
        {
            CloudOrganizationHelpActionsResponse result = new CloudOrganizationHelpActionsResponse();
            CloudSettings settings = CloudSettings.Load();
            CloudSettings.User user = FindUser(mToken);

            if (user == null || !user.Organizations.Contains(cloudServer))
            {
                result.Error = BuildError("InvalidCredentials", "The user or the password is not valid.");
                return result;
            }

            if (string.IsNullOrEmpty(settings.WebUrl))
                return result;

            string organization = Uri.EscapeDataString(CloudServer.GetOrganizationName(cloudServer));
            result.Subscription = new CloudOrganizationHelpActionsResponse.HelpAction
            {
                Message = "Upgrade your plan",
                Url = settings.WebUrl.TrimEnd('/') + "/organizations/" + organization + "/subscription"
            };
            result.Contact = new CloudOrganizationHelpActionsResponse.HelpAction
            {
                Message = "Contact support",
                Url = settings.WebUrl.TrimEnd('/') + "/support?organization=" + organization
            };
            return result;
        }

        static CloudSettings.User FindUser(string token)
        {
            const string BASIC = "Basic ";

            if (string.IsNullOrEmpty(token) || !token.StartsWith(BASIC, StringComparison.Ordinal))
                return null;

            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(token.Substring(BASIC.Length)));
            int separator = credentials.IndexOf(':');
            if (separator < 0)
                return null;

            CloudSettings.User user = CloudSettings.Load().FindUser(credentials.Substring(0, separator));

            if (user == null || user.Password != credentials.Substring(separator + 1))
                return null;

            return user;
        }

        static ErrorResponse.ErrorFields BuildError(string errorCode, string message)
        {
            ErrorResponse.ErrorFields result = new ErrorResponse.ErrorFields();
            result.ErrorCode = errorCode;
            result.Message = message;
            return result;
        }

        string mToken;
    }
}
