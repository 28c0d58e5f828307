// Stand-in for PlasticWebRestApi of the client core (Codice.Client.Common.WebApi): the cloud web API, answered from local settings only (no network).
namespace Codice.Client.Common.WebApi
{
    public class PlasticWebRestApi : IPlasticWebRestApi
    {
        public string GetDefaultCloudAlias()
        {
            return DEFAULT_CLOUD_ALIAS;
        }

        const string DEFAULT_CLOUD_ALIAS = "cloud";
    }
}
