// Stand-in for AvailableRegion of the client core's web API (Codice.Client.Common.WebApi.Responses): a datacenter.
namespace Codice.Client.Common.WebApi.Responses
{
    public class AvailableRegion
    {
        public string Name;

        public string DisplayName;
    }
}
