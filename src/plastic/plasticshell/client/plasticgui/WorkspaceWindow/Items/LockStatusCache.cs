/*
 * Caches lock status by workspace full path. FillCache queries the locks for the lock candidates
 * in the workspace tree, then rebuilds the cache. GetLockStatus reads the cache. The slow query
 * runs outside mSyncLock. Clearing and refilling happen inside one locked section, so readers wait
 * for a complete rebuild rather than see a half-filled cache. Errors in either method are logged,
 * not thrown.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.Locks;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WkTree;


namespace PlasticGui.WorkspaceWindow.Items
{
    public class LockStatusCache
    {
        public void FillCache(WorkspaceInfo wkInfo)
        {
            try
            {
                Dictionary<MountPointWithPath, List<WorkspaceTreeNode>> lockCandidates =
                    new Dictionary<MountPointWithPath, List<WorkspaceTreeNode>>();

                FillLockCandidates.ForTree(wkInfo, lockCandidates);

                Dictionary<WorkspaceTreeNode, LockInfo> locks =
                    SearchLocks.GetLocksInfo(wkInfo, lockCandidates);

                lock (mSyncLock)
                {
                    // On a successful query the old entries are discarded. If the query throws,
                    // the previous cache stays in place.
                    mLocksStatusByPathCache.Clear();
                    FillLocksStatusCacheFromLockInfos(
                        wkInfo.ClientPath, locks, mLocksStatusByPathCache);
                }
            }
            catch (System.Exception e)
            {
                ExceptionsHandler.LogException("LockStatusCache.FillCache", e);
            }
        }

        public LockStatus GetLockStatus(WorkspaceTreeNode node, string fullPath)
        {
            try
            {
                // Checked-out items never report a lock status here, whatever the cache holds.
                if (node.RevInfo.CheckedOut)
                    return null;

                lock (mSyncLock)
                {
                    // An empty cache answers null at once, for example before the first FillCache
                    // or when no locks were found.
                    if (mLocksStatusByPathCache.Count == 0)
                        return null;

                    LockStatus result;
                    if (mLocksStatusByPathCache.TryGetValue(fullPath, out result))
                        return result;

                    return null;
                }
            }
            catch (System.Exception e)
            {
                ExceptionsHandler.LogException("LockStatusCache.GetLockStatus", e);
                return null;
            }
        }

        static void FillLocksStatusCacheFromLockInfos(
            string wkPath,
            Dictionary<WorkspaceTreeNode, LockInfo> lockInfoByNode,
            Dictionary<string, LockStatus> lockStatusByNode)
        {
            // One resolver is shared by all entries of this fill.
            LockOwnerNameResolver lockOwnerNameResolver = new LockOwnerNameResolver();

            foreach (WorkspaceTreeNode node in lockInfoByNode.Keys)
            {
                LockInfo lockInfo = lockInfoByNode[node];

                // Keys are workspace paths built from each node's repository path, using the
                // separator detected from the workspace path. Lookups in GetLockStatus must use
                // the same form.
                string fullPath = WorkspacePath.GetWorkspacePathFromCmPath(
                    wkPath,
                    WorkspaceNodeOperations.GetCmPath(node),
                    PathHelper.GetDirectorySeparatorChar(wkPath));

                // Any status other than Locked is stored as Retained.
                LockStatus lockStatus = new LockStatus(
                    lockInfo.Status == LockInfo.LockStatus.Locked ?
                        LockStatus.Statuses.Locked : LockStatus.Statuses.Retained,
                    lockOwnerNameResolver.GetSeidName(lockInfo.SEIDData));

                // Dictionary.Add throws on a duplicate path. That ends the fill, and FillCache
                // logs it, leaving the entries added so far.
                lockStatusByNode.Add(fullPath, lockStatus);
            }
        }

        readonly object mSyncLock = new object();
        readonly Dictionary<string, LockStatus> mLocksStatusByPathCache = new Dictionary<string, LockStatus>();
    }
}
