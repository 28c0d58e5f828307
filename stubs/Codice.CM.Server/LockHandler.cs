// Stand-in for the repository server's lock handler (Codice.CM.Server): the locks the in-process server holds,
// taken by checkouts of files that match the lock rules and granted by their check-ins.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class LockHandler : ILockHandler
    {
        public LockHandler(string server)
        {
            mServer = server.ToLowerInvariant();
        }

        public List<LockInfo> ListLocks(RepId repId, long branchId, ListLockOptions options)
        {
            lock (mLock)
            {
                return GetLocks().FindAll(l =>
                    l.RepId.Equals(repId) && (branchId == -1 || l.HolderBranchId == branchId));
            }
        }

        public LockInfo Lock(RepId repId, string cmPath, SEID owner, long holderBranchId, long destinationBranchId)
        {
            lock (mLock)
            {
                LockInfo existing = GetLocks().Find(l => l.RepId.Equals(repId) && l.CmPath == cmPath);
                if (existing != null)
                {
                    if (existing.SEIDData == owner.Data && existing.HolderBranchId == holderBranchId)
                        return existing;

                    throw new CmException("ITEM_ALREADY_LOCKED", new object[] { cmPath, existing.SEIDData });
                }

                LockInfo result = new LockInfo();
                result.RepId = repId;
                result.ItemGuid = Guid.NewGuid();
                result.CmPath = cmPath;
                result.SEIDData = owner.Data;
                result.HolderBranchId = holderBranchId;
                result.DestinationBranchId = destinationBranchId;
                result.UtcTicks = DateTime.UtcNow.Ticks;
                result.Status = LockInfo.LockStatus.Locked;

                GetLocks().Add(result);
                return result;
            }
        }

        public void Unlock(List<LockInfo> locks)
        {
            lock (mLock)
            {
                foreach (LockInfo lockInfo in locks)
                    GetLocks().RemoveAll(l => l.RepId.Equals(lockInfo.RepId) && l.ItemGuid == lockInfo.ItemGuid);
            }
        }

        // A check-in of locked files on their destination branch removes their locks; on the holder branch it
        // grants them: they are retained until the change reaches the destination branch.
        public void Checkin(RepId repId, long branchId, ICollection<string> cmPaths)
        {
            lock (mLock)
            {
                GetLocks().RemoveAll(l => l.RepId.Equals(repId) && cmPaths.Contains(l.CmPath) &&
                    l.DestinationBranchId == branchId);

                foreach (LockInfo lockInfo in GetLocks().FindAll(l => l.RepId.Equals(repId) &&
                    cmPaths.Contains(l.CmPath) && l.HolderBranchId == branchId))
                    lockInfo.Status = LockInfo.LockStatus.Granted;
            }
        }

        // Undoing the checkout of locked files releases the locks their branch holds (a retained, granted one stays).
        public void UndoCheckout(RepId repId, long branchId, ICollection<string> cmPaths)
        {
            lock (mLock)
            {
                GetLocks().RemoveAll(l => l.RepId.Equals(repId) && cmPaths.Contains(l.CmPath) &&
                    l.HolderBranchId == branchId && l.Status == LockInfo.LockStatus.Locked);
            }
        }

        List<LockInfo> GetLocks()
        {
            List<LockInfo> result;
            if (!mLocksByServer.TryGetValue(mServer, out result))
            {
                result = new List<LockInfo>();
                mLocksByServer.Add(mServer, result);
            }
            return result;
        }

        readonly string mServer;

        static readonly Dictionary<string, List<LockInfo>> mLocksByServer =
            new Dictionary<string, List<LockInfo>>();
        static readonly object mLock = new object();
    }
}
