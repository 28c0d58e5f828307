// Stand-in for CloudServer of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public static class CloudServer
    {
        public static string BuildFullyQualifiedName(string defaultCloudServer, string defaultCloudAlias)
        {
            return defaultCloudServer + "@" + defaultCloudAlias;
        }

        public static readonly string[] Aliases = new string[] { "cloud" };

        public static string BuildFullyQualifiedName(string organization)
        {
            return BuildFullyQualifiedName(organization, Aliases[0]);
        }

        public static bool IsCloudServer(string server)
        {
            int separator = server.LastIndexOf('@');
            return separator > 0 &&
                Array.IndexOf(Aliases, server.Substring(separator + 1).ToLowerInvariant()) >= 0;
        }

        public static string GetOrganizationName(string server)
        {
            return IsCloudServer(server) ? server.Substring(0, server.LastIndexOf('@')) : server;
        }

        public static bool IsGenesisOrgId(string server)
        {
            string organization = GetOrganizationName(server);
            return IsCloudServer(server) && organization.Length > 0 &&
                organization.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').Length == 0;
        }

        public static bool TryGetDataFromServerAlias(
            string serverAlias, out bool isUnitySlug, out string userName, out string organization)
        {
            isUnitySlug = false;
            userName = null;
            organization = null;

            if (string.IsNullOrEmpty(serverAlias) || !IsCloudServer(serverAlias))
                return false;

            organization = GetOrganizationName(serverAlias);
            return true;
        }

        public static bool TryGetGenesisOrgId(string server, ref string genesisOrgId)
        {
            if (!IsGenesisOrgId(server))
                return false;

            genesisOrgId = GetOrganizationName(server);
            return true;
        }

        public static bool IsUnityOrganization(string organization)
        {
            return IsGenesisOrgId(organization);
        }
    }
}
