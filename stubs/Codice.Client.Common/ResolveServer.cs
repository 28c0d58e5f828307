// Stand-in for ResolveServer of the client core (Codice.Client.Common), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class ResolveServer
    {
        public static string FromUserInput(string server, IUnityOrgResolver unityOrgResolver)
        {
            return server.Trim();
        }

        public static string ToDisplayString(string server)
        {
            return server;
        }
    }
}
