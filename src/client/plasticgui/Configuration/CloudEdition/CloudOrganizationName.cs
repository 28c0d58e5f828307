/*
 * Strips the first matching CloudServer alias, plus the one separator character before it, from a
 * cloud server name to get the organization part; null or empty input is returned as is, and no
 * match gives null.
 */
using Codice.CM.Common;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class CloudOrganizationName
    {
        public static string GetFromCloudServer(string cloudServer)
        {
            if (string.IsNullOrEmpty(cloudServer))
                return cloudServer;

            foreach (string alias in CloudServer.Aliases)
            {
                if (!cloudServer.EndsWith(alias) || cloudServer.Length <= alias.Length)
                    continue;

                return cloudServer.Substring(0, cloudServer.Length - alias.Length - 1);
            }

            return null;
        }
    }
}
