// Stand-in for ResolveServer of the client core (Codice.Client.Common): completes a server typed by the user
// ("host" gets the default port 8087; "organization@cloud", "local" and "host:port" stay as they are).
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class ResolveServer
    {
        public static string FromUserInput(string server, IUnityOrgResolver unityOrgResolver)
        {
            if (string.IsNullOrEmpty(server))
                return server;

            server = server.Trim();
            int schemeEnd = server.IndexOf("://");
            string host = schemeEnd < 0 ? server : server.Substring(schemeEnd + 3);

            if (host == "local" || host.Contains("@") || host.Contains(":"))
                return server;

            return server + ":" + DEFAULT_PORT;
        }

        const int DEFAULT_PORT = 8087;
    }
}
