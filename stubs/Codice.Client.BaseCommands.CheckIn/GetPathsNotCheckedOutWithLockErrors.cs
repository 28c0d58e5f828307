// Stand-in for GetPathsNotCheckedOutWithLockErrors of the client core (Codice.Client.BaseCommands.CheckIn), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.CheckIn
{
    public static class GetPathsNotCheckedOutWithLockErrors
    {
        // The local changes applier ignores no errors, so none of them is a lock error.
        public static List<string> Get(List<ErrorMessage> ignoredErrors)
        {
            return new List<string>();
        }
    }
}
