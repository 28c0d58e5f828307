// Stand-in for GetPathsNotCheckedOutWithLockErrors of the client core (Codice.Client.BaseCommands.CheckIn), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.CheckIn
{
    public static class GetPathsNotCheckedOutWithLockErrors
    {
        public static List<string> Get(List<ErrorMessage> ignoredErrors)
        {
            throw new NotSupportedException("Get is not stood in");
        }
    }
}
