// Stand-in for CloudOrganizationRegion of the client core (Codice.CM.Common.CloudRegion): where a cloud
// organization's web server is.
namespace Codice.CM.Common.CloudRegion
{
    public class CloudOrganizationRegion
    {
        public string WebServer;
    }
}
