// Stand-in for TransactionManager of the workspace server (Codice.CM.WorkspaceServer): one operation at a time on a
// workspace; the workspace metadata is written as each change is made, so a transaction has nothing to commit or roll back.
using System;
using System.Collections.Generic;
using System.Threading;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public class TransactionManager : ITransactionManager
    {
        public static ITransactionManager Get()
        {
            return mInstance;
        }

        public void LockWorkspace(WorkspaceInfo wkInfo, LockingOperationType operationType)
        {
            Monitor.Enter(GetLock(wkInfo));
        }

        public void UnlockWorkspace(WorkspaceInfo wkInfo)
        {
            Monitor.Exit(GetLock(wkInfo));
        }

        public void CreateMainWorkspaceTransaction(WorkspaceInfo wkInfo, LockingOperationType operationType)
        {
        }

        public void CommitMainWorkspaceTransaction(WorkspaceInfo wkInfo)
        {
        }

        public void RollbackMainWorkspaceTransaction(WorkspaceInfo wkInfo)
        {
        }

        object GetLock(WorkspaceInfo wkInfo)
        {
            lock (mLocks)
            {
                object result;
                if (!mLocks.TryGetValue(wkInfo.Id, out result))
                {
                    result = new object();
                    mLocks.Add(wkInfo.Id, result);
                }
                return result;
            }
        }

        readonly Dictionary<Guid, object> mLocks = new Dictionary<Guid, object>();

        static readonly TransactionManager mInstance = new TransactionManager();
    }
}
