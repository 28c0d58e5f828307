// Stand-in for CloudServer of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public static class CloudServer
    {
        public static string BuildFullyQualifiedName(string defaultCloudServer, string defaultCloudAlias)
        {
            throw new NotSupportedException("BuildFullyQualifiedName is not stood in");
        }
    }
}
