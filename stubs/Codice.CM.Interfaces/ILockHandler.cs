// Stand-in for ILockHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface ILockHandler
    {
        List<LockInfo> ListLocks(RepId repId, long branchId, ListLockOptions options);
    }
}
