// Stand-in for BuildWebApiBasicCredentials of the client core (Codice.CM.Common.WebApi): an HTTP basic credentials token.
using System;
using System.Text;

namespace Codice.CM.Common.WebApi
{
    public static class BuildWebApiBasicCredentials
    {
        public static string FromUserPassword(string user, string password)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }
    }
}
