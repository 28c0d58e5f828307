// Stand-in for UserPasswordServices of the client core (Codice.Client.Common): the user of a user/password security config.
using Codice.CM.Common;
using Codice.CM.SEIDInfo;

namespace Codice.Client.Common
{
    public class UserPasswordServices
    {
        public UserPasswordServices(string securityConfig)
        {
            mSecurityConfig = securityConfig;
        }

        public SEID GetCurrentUserSEIDData(bool bCipherPassword)
        {
            LdapParameters parameters = ConvertLdapParameter.FromSecurityConfigString(mSecurityConfig);

            SEID result = new SEID(parameters.username);
            result.Password = bCipherPassword ?
                Codice.Utils.CryptoServices.GetCipherPassword(parameters.password) : parameters.password;
            return result;
        }

        readonly string mSecurityConfig;
    }
}
