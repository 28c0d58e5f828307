// Stand-in for SearchLocks of the client core (Codice.Client.Common.Locks): the server locks of the candidate files.
using System.Collections.Generic;

using Codice.Client.Commands.WkTree;
using Codice.Client.Common.WkTree;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Server;

namespace Codice.Client.Common.Locks
{
    public static class SearchLocks
    {
        public static Dictionary<WorkspaceTreeNode, LockInfo> GetLocksInfo(
            WorkspaceInfo wkInfo, Dictionary<MountPointWithPath, List<WorkspaceTreeNode>> lockCandidates)
        {
            Dictionary<WorkspaceTreeNode, LockInfo> result = new Dictionary<WorkspaceTreeNode, LockInfo>();

            foreach (KeyValuePair<MountPointWithPath, List<WorkspaceTreeNode>> mount in lockCandidates)
            {
                RepositorySpec repSpec = mount.Key.RepSpec;
                RepositoryInfo repInfo = RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).Info;
                List<LockInfo> locks = new LockHandler(repSpec.Server).ListLocks(repInfo.Id, -1, ListLockOptions.Private);

                foreach (WorkspaceTreeNode node in mount.Value)
                {
                    string cmPath = mount.Key.GetFullCmPath(WorkspaceNodeOperations.GetCmPath(node));
                    LockInfo lockInfo = locks.Find(l => l.CmPath == cmPath);

                    if (lockInfo != null)
                        result[node] = lockInfo;
                }
            }

            return result;
        }
    }
}
