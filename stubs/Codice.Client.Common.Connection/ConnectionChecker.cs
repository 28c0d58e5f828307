// Stand-in for ConnectionChecker of the client core (Codice.Client.Common.Connection), which is not part of this project.
using System;

namespace Codice.Client.Common.Connection
{
    public static class ConnectionChecker
    {
        public static bool CheckConnection(string repServer)
        {
            throw new NotSupportedException("CheckConnection is not stood in");
        }
    }
}
