// Stand-in for ServerLocks of the client core (Codice.Client.Common.Locks), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Common.Locks
{
    public static class ServerLocks
    {
        public class ForWorkingBranchOnRepoByItem
        {
        }

        public static void GetLocksForRepoByItemId(RepositorySpec repSpec, long workingBranchId, ServerLocks.ForWorkingBranchOnRepoByItem locksForWorkingBranchOnRepoByItem)
        {
            throw new NotSupportedException("GetLocksForRepoByItemId is not stood in");
        }
    }
}
