// Stand-in for ClientConfigurationArguments of the client core (Codice.Client.Common): checks the configuration
// given on the command line. Files named must exist; user, password and token need a server.
using System.IO;

namespace Codice.Client.Common
{
    public static class ClientConfigurationArguments
    {
        public static bool TryProcess(
            string clientConf,
            string workingMode,
            string user,
            string password,
            string token,
            string server,
            string cacheServer,
            string tokenConfPath,
            string cloudRegionsConf,
            string unityOrgsConfPath,
            out string error)
        {
            error = null;

            foreach (string file in new[] { clientConf, tokenConfPath, cloudRegionsConf, unityOrgsConfPath })
            {
                if (file != null && !File.Exists(file))
                {
                    error = string.Format("The configuration file '{0}' doesn't exist", file);
                    return false;
                }
            }

            if (string.IsNullOrEmpty(server) &&
                (user != null || password != null || token != null))
            {
                error = "A user, password or token needs a server";
                return false;
            }

            return true;
        }
    }
}
