/*
 * Caches DiffViewEntry values built from a pair of history revisions, so repeated requests for the
 * same comparison reuse one adapted entry. GetDiffViewEntry and Clear both lock the dictionary,
 * which lets callers on different threads share the cache.
 */
using System.Collections.Generic;

using Codice.Client.Common;

using Codice.CM.Common;

using Codice.Client.BaseCommands.Differences;

namespace PlasticGui.Diff
{
    /// <summary>
    /// Caches an adapted DiffViewEntry based on a revision comparison
    /// </summary>

    internal partial class DiffViewEntryHistoryRevisionCache {

        internal DiffViewEntryHistoryRevisionCache(
            BranchResolver brResolver)
        {
            mAdapter = new DiffViewEntryHistoryRevisionAdapter(brResolver);
            mDiffViewEntriesCache = new System.Collections.Generic.Dictionary<string, Codice.CM.Common.DiffViewEntry>();
        }

        internal Codice.CM.Common.DiffViewEntry GetDiffViewEntry(
            Codice.CM.Common.HistoryRevision leftRevision,
            Codice.CM.Common.HistoryRevision rightRevision,
            Codice.CM.Common.RepositorySpec repSpec,
            string cmPath,
            long itemId)
        {
            lock (mDiffViewEntriesCache)
            {
                Codice.CM.Common.DiffViewEntry entry;

                // The key comes only from the two revisions. repSpec, cmPath and itemId are not
                // part of it, so a later call with the same pair but other arguments gets the
                // entry built by the first call.
                string key = BuildHistoryRevisionPairKey(leftRevision, rightRevision);

                if (mDiffViewEntriesCache.TryGetValue(key, out entry))
                    return entry;

                // Built only on a miss; the adapter's result is stored as-is, including a null.
                entry = mAdapter.Adapt(leftRevision, rightRevision, repSpec, cmPath, itemId);
                mDiffViewEntriesCache.Add(key, entry);
                return entry;
            }
        }

        internal void Clear()
        {
            lock (mDiffViewEntriesCache)
            {
                mDiffViewEntriesCache.Clear();
            }
        }

        readonly DiffViewEntryHistoryRevisionAdapter mAdapter;

        readonly Dictionary<string, DiffViewEntry> mDiffViewEntriesCache;
    }
}
