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
            // Releasing frees the retained (granted) locks; the locks of checked-out files stay.
            new LockHandler(repSpec.Server).Unlock(
                bRemove ? locks : locks.FindAll(l => l.Status == LockInfo.LockStatus.Granted));
        }
    }
}
