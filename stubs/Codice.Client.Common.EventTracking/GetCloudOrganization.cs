// Stand-in for GetCloudOrganization of the client core (Codice.Client.Common.EventTracking): the organization a telemetry event belongs to; telemetry records nothing here.
using Codice.CM.Common;
using CodiceApp.EventTracking;

namespace Codice.Client.Common.EventTracking
{
    public static class GetCloudOrganization
    {
        public static EventCloudOrganizationInfo FromServerProfile(ServerProfile profile, string defaultCloudServer)
        {
            return new EventCloudOrganizationInfo();
        }

        public static EventCloudOrganizationInfo FromOrganizationInfo(
            string organizationName, ServerProfile profile, bool isCloudServer)
        {
            return new EventCloudOrganizationInfo();
        }

        public static EventCloudOrganizationInfo FromRepSpec(RepositorySpec repSpec)
        {
            return new EventCloudOrganizationInfo();
        }
    }
}
