// Stand-in for UserNameResolver of the client core (Codice.Client.Common): the user a working mode and security config stand for.
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class UserNameResolver
    {
        public string GetUserName(SEIDWorkingMode workingMode, string securityConfig, string server)
        {
            if (string.IsNullOrEmpty(securityConfig))
                return RepositoryServer.Get().GetUserName(RepositoryServer.Get().GetCurrentUser());

            int separator = securityConfig.IndexOf(':');
            return separator < 0 ? securityConfig : securityConfig.Substring(0, separator);
        }
    }
}
