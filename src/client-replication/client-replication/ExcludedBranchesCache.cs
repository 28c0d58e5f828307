/*
 * Holds excluded-branch details keyed by branch GUID. Every read and write is taken under one
 * private lock, so worker threads can share a single instance.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class ExcludedBranchesCache
    {
        public bool TryGetExcludedBranch(
            Guid brGuid,
            out ExcludedBranch excludedBranch)
        {
            lock (mSyncLock)
            {
                return mCache.TryGetValue(brGuid, out excludedBranch);
            }
        }

        public void AddExcludedBranch(ExcludedBranch excludedBranch)
        {
            lock (mSyncLock)
            {
                // Indexer assignment lets a later entry with the same GUID replace the earlier one
                // instead of throwing.
                mCache[excludedBranch.GUID] = excludedBranch;
            }
        }

        Dictionary<Guid, ExcludedBranch> mCache =
            new Dictionary<Guid, ExcludedBranch>();
        object mSyncLock = new object();
    }
}
