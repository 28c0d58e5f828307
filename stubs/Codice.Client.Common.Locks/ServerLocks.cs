// Stand-in for ServerLocks of the client core (Codice.Client.Common.Locks), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common.Locks
{
    public static class ServerLocks
    {
        public class ForWorkingBranchOnRepoByItem
        {
            public readonly Dictionary<long, LockInfo> LocksByItemId = new Dictionary<long, LockInfo>();
        }

        public static void GetLocksForRepoByItemId(RepositorySpec repSpec, long workingBranchId, ServerLocks.ForWorkingBranchOnRepoByItem locksForWorkingBranchOnRepoByItem)
        {
            // The locks of the repository, by the item each one holds in the head of the working branch.
            RepositoryData repository = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name);
            Dictionary<string, RevisionInfo> tree = repository.GetTree(
                repository.GetBranch(workingBranchId).Changeset).GetRevisionsByPath();

            foreach (LockInfo lockInfo in new LockHandler(repSpec.Server).ListLocks(
                repository.Info.Id, -1, ListLockOptions.None))
            {
                RevisionInfo revision;
                if (tree.TryGetValue(lockInfo.CmPath, out revision))
                    locksForWorkingBranchOnRepoByItem.LocksByItemId[revision.ItemId] = lockInfo;
            }
        }
    }
}
