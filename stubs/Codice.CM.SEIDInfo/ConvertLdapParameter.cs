// Stand-in for ConvertLdapParameter of the client core (Codice.CM.SEIDInfo): reads "user:encoded password" security configs.
using Codice.Utils;

namespace Codice.CM.SEIDInfo
{
    public static class ConvertLdapParameter
    {
        public static LdapParameters FromSecurityConfigString(string securityConfig)
        {
            LdapParameters result = new LdapParameters();
            int separator = (securityConfig ?? string.Empty).IndexOf(':');

            result.username = separator < 0 ? securityConfig : securityConfig.Substring(0, separator);
            result.password = separator < 0 ?
                string.Empty : CryptoServices.GetDecryptedPassword(securityConfig.Substring(separator + 1));
            result.cipherPassword = separator < 0 ? string.Empty : securityConfig.Substring(separator + 1);
            return result;
        }
    }
}
