// Stand-in for NotSupportedMethod of the client core (Codice.Client.Common.Connection), which is not part of this project.
using System;

namespace Codice.Client.Common.Connection
{
    public static class NotSupportedMethod
    {
        public static bool IsNotSupportedMethodError(Exception ex)
        {
            throw new NotSupportedException("IsNotSupportedMethodError is not stood in");
        }
    }
}
