// Stand-in for SmartUnlock of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class SmartUnlock
    {
        public static void Unlock(RepositorySpec repSpec, List<LockInfo> locks, bool bRemove)
        {
            throw new NotSupportedException("Unlock is not stood in");
        }
    }
}
