// Stand-in for SmartUnlock of the client core (Codice.Client.BaseCommands): releases or removes locks of the server.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands
{
    public static class SmartUnlock
    {
        public static void Unlock(RepositorySpec repSpec, List<LockInfo> locks, bool bRemove)
        {
            new LockHandler(repSpec.Server).Unlock(locks);
        }
    }
}
