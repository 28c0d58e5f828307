// Stand-in for CmSocketError of the client core (Codice.CM.Common): tells whether an error comes from a lost connection to a server.
using System;
using System.Net.Sockets;

namespace Codice.CM.Common
{
    public static class CmSocketError
    {
        public static bool IsSocketException(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is SocketException)
                    return true;
            }
            return false;
        }
    }
}
