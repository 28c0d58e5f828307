// Stand-in for GetCloudOrganization of the client core's telemetry (Codice.Client.Common.EventTracking): the cloud
// organization of a server, or none for servers that are not in the cloud.
using Codice.CM.Common;
using CodiceApp.EventTracking;

namespace Codice.Client.Common.EventTracking
{
    public static class GetCloudOrganization
    {
        public static string FromRepSpec(object repSpec)
        {
            return FromServer(((RepositorySpec)repSpec).Server);
        }

        public static EventCloudOrganizationInfo FromServerProfile(ServerProfile profile, string defaultCloudServer)
        {
            return FromServer(profile != null && !string.IsNullOrEmpty(profile.Server) ?
                profile.Server : defaultCloudServer);
        }

        public static EventCloudOrganizationInfo FromOrganizationInfo(
            string organizationName, ServerProfile profile, bool isCloudServer)
        {
            return organizationName;
        }

        static string FromServer(string server)
        {
            if (string.IsNullOrEmpty(server) || !CloudServer.IsCloudServer(server))
                return null;

            return CloudServer.GetOrganizationName(server);
        }
    }
}
