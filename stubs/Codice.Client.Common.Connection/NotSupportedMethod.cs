// Stand-in for NotSupportedMethod of the client core (Codice.Client.Common.Connection), which is not part of this project.
using System;

namespace Codice.Client.Common.Connection
{
    public static class NotSupportedMethod
    {
        public static bool IsNotSupportedMethodError(Exception ex)
        {
            // The in-process server answers a method it lacks with NotSupportedException.
            return ex is NotSupportedException;
        }
    }
}
