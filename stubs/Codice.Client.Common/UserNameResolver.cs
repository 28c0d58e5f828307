// Stand-in for UserNameResolver of the client core (Codice.Client.Common): the name of the user a server knows this client as.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public class UserNameResolver
    {
        public string GetUserName(SEIDWorkingMode workingMode, string securityConfig, string server)
        {
            UserInfo userInfo = UserInfo.Get();
            return userInfo.GetNameFromSeidOnServer(server, userInfo.GetCurrentSEID());
        }
    }
}
