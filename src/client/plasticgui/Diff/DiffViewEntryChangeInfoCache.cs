/*
 * Converts ChangeInfo objects into DiffViewEntry objects through an adapter and keeps each
 * conversion, so repeated requests for the same change reuse one entry. Both the lookup and the
 * clearing lock the dictionary, so calls from several threads see a consistent cache.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.Diff
{
    public class DiffViewEntryChangeInfoCache
    {
        public DiffViewEntryChangeInfoCache(BranchResolver brResolver)
        {
            mAdapter = new DiffViewEntryChangeInfoAdapter(brResolver);
            mDiffViewEntriesCache = new Dictionary<ChangeInfo, DiffViewEntry>();
        }

        /// <summary>
        /// Only changeInfo is the key. changedForMoved is used only on a miss, so a later call with
        /// a different changedForMoved gets the entry built the first time.
        /// </summary>
        public DiffViewEntry GetDiffViewEntry(
            ChangeInfo changeInfo,
            ChangeInfo changedForMoved)
        {
            lock (mDiffViewEntriesCache)
            {
                if (mDiffViewEntriesCache.TryGetValue(
                        changeInfo, out DiffViewEntry diffViewEntry))
                    return diffViewEntry;

                // The adaptation runs while the lock is held, so concurrent requests for the same
                // change cannot both reach Add, which would throw on a duplicate key.
                diffViewEntry = mAdapter.Adapt(
                    changeInfo, changedForMoved);
                mDiffViewEntriesCache.Add(changeInfo, diffViewEntry);
                return diffViewEntry;
            }
        }

        internal void Clear()
        {
            lock (mDiffViewEntriesCache)
            {
                mDiffViewEntriesCache.Clear();
            }
        }

        readonly DiffViewEntryChangeInfoAdapter mAdapter;
        readonly Dictionary<ChangeInfo, DiffViewEntry> mDiffViewEntriesCache;
    }
}
