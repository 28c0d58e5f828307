// Stand-in for ServerProfile of the client core (Codice.Client.Common): a server with the credentials to use on it.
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

        public string Name
        {
            get
            {
                return string.Format("{0}_{1}_{2}", Server, WorkingMode,
                    new UserNameResolver().GetUserName(WorkingMode, SecurityConfig, Server));
            }
        }

        public bool IsCloud()
        {
            return CloudServer.IsCloudServer(Server);
        }

        public bool IsLocalServer()
        {
            return Server == "local";
        }
    }
}
