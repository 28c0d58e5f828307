// Stand-in for the client core's web REST API (Codice.Client.Common.WebApi): it answers from the local settings
// of webrestapi.conf in the configuration folder (defaultcloudalias=, newversion=, newversion.versionsbehind=,
// newversion.downloadlink=) and reads only file:// addresses; nothing goes to the network.
using System;
using System.Net;

using Codice.Client.Common.WebApi.Responses;
using Codice.Utils;

namespace Codice.Client.Common.WebApi
{
    public class PlasticWebRestApi : IPlasticWebRestApi
    {
        public string GetDefaultCloudAlias()
        {
            return ConfigurationManager.GetEntry(CONFIG_FILE, "defaultcloudalias") ?? DEFAULT_CLOUD_ALIAS;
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

        const string DEFAULT_CLOUD_ALIAS = "cloud";
    }
}
