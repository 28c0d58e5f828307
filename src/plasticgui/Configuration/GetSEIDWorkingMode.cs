/*
 * Determines the working mode to use for a server. Cloud servers always get SSO without querying
 * the server. An Active Directory answer is kept only on Windows and becomes LDAP on other
 * platforms. Any other mode the server reports is returned as is.
 */
using Codice.CM.Common;
using Codice.Utils;

namespace PlasticGui.Configuration
{
    public static class ServerWorkingMode
    {
        public static SEIDWorkingMode Load(string server)
        {
            if (Codice.Client.Common.CmConnection.Get().IsCloud(server))
                return SEIDWorkingMode.SSOWorkingMode;

            SEIDWorkingMode workingMode = Plastic.API.GetWorkingMode(server);
            if (workingMode == SEIDWorkingMode.ADWorkingMode)
            {
                return PlatformIdentifier.IsWindows() ?
                    SEIDWorkingMode.ADWorkingMode :
                    SEIDWorkingMode.LDAPWorkingMode;
            }

            return workingMode;
        }
    }
}
