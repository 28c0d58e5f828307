// Stand-in for ConnectionChecker of the client core (Codice.Client.Common.Connection), which is not part of this project.
using System;

namespace Codice.Client.Common.Connection
{
    public static class ConnectionChecker
    {
        public static bool IsInValidClientVersion(Exception ex)
        {
            Codice.CM.Common.CmException cmException = ex as Codice.CM.Common.CmException;
            return cmException != null && cmException.KeyMessage == "INVALID_CLIENT_VERSION";
        }

        public static bool CheckConnection(string repServer)
        {
            return CmConnection.Get().IsValidServer(repServer);
        }
    }
}
