// Stand-in for Credentials of the client core (Codice.Client.Common.Connection): the user and working mode a
// server profile connects with.
using Codice.CM.Common;

namespace Codice.Client.Common.Connection
{
    public class Credentials
    {
        public SEID User;
        public SEIDWorkingMode Mode;
    }
}
