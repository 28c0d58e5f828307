// Stand-in for ServerProfile of the client core (Codice.Client.Common), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class ServerProfile
    {
        public ServerProfile()
        {
        }

        public ServerProfile(string server, SEIDWorkingMode workingMode, string securityConfig)
        {
            Server = server;
            WorkingMode = workingMode;
            SecurityConfig = securityConfig;
        }

        public string Server;

        public SEIDWorkingMode WorkingMode;

        public string SecurityConfig;
    }
}
