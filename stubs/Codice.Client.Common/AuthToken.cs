// Stand-in for AuthToken of the client core (Codice.Client.Common): a password that is an auth token starts with |SoT|.
namespace Codice.Client.Common
{
    public static class AuthToken
    {
        public static bool IsToken(string password)
        {
            return password != null && password.StartsWith("|SoT|");
        }
    }
}
