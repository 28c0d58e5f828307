// Stand-in for LdapParameters of the client core (Codice.CM.SEIDInfo): the user and password of an LDAP security config.
namespace Codice.CM.SEIDInfo
{
    public class LdapParameters
    {
        public string username;
        public string password;
        public string cipherPassword;
    }
}
