// Stand-in for ServerOrganizationParser of the client core (Codice.CM.Common): "organization@cloud" servers.
using System;

namespace Codice.CM.Common
{
    public static class ServerOrganizationParser
    {
        public static string GetOrganizationFromServer(string server)
        {
            int separator = server.IndexOf('@');

            if (separator <= 0 ||
                !server.Substring(separator + 1).StartsWith("cloud", StringComparison.OrdinalIgnoreCase))
                return null;

            return server.Substring(0, separator);
        }
    }
}
