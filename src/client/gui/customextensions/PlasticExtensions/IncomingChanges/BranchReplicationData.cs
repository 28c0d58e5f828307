/*
 * Holds the inputs and result of one branch replication. Only BranchInfo is guarded by a lock, so
 * it can be read and written from different threads; the other members are plain public fields
 * with no synchronization.
 */
using System;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public class BranchReplicationData
    {
        public BranchInfo BranchInfo
        {
            get
            {
                lock (mLock)
                {
                    return mBranchInfo;
                }
            }
            set
            {
                lock (mLock)
                {
                    mBranchInfo = value;
                }
            }
        }

        public ReplicationType Type;
        public RepositorySpec SourceRepSpec;
        public RepositorySpec DestinationRepSpec;
        public Guid GUID;
        public bool Result;
        public FetchOptions FetchOptions;

        object mLock = new object();
        BranchInfo mBranchInfo;
    }
}
