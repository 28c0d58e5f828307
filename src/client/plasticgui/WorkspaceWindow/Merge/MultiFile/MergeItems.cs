/*
 * Keeps a two-way registry between numeric item ids and merge conflicts, destination differences
 * and source differences, each kind in a forward and a reverse dictionary. Generated ids are the
 * total number of registered items plus one, so ids run 1, 2, 3 across all three kinds together.
 */
using Codice.CM.Common.Merge;

using System.Collections.Generic;
using System.Linq;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    internal class MergeItems
    {
        /// <summary>
        /// ToList copies the pairs, so the caller gets a snapshot that later additions do not
        /// change.
        /// </summary>
        internal List<KeyValuePair<long, Difference>> GetDstDifferenceItems()
        {
            return mCacheByDstDifferenceIds.ToList();
        }

        internal List<KeyValuePair<long, Difference>> GetSrcDifferenceItems()
        {
            return mCacheBySrcDifferenceIds.ToList();
        }

        public bool TryGetConflictItemId(MergeConflict conflict, out long itemId)
        {
            return mCacheByConflicts.TryGetValue(conflict, out itemId);
        }

        /// <summary>
        /// "Ours" looks in the destination maps; "Theirs" looks in the source maps below.
        /// </summary>
        public bool TryGetOursDifferenceItemId(Difference difference, out long itemId)
        {
            return mCacheByDstDifferences.TryGetValue(difference, out itemId);
        }

        public bool TryGetTheirsDifferenceItemId(Difference difference, out long itemId)
        {
            return mCacheBySrcDifferences.TryGetValue(difference, out itemId);
        }

        internal bool TryGetConflict(long itemId, out MergeConflict conflict)
        {
            return mCacheByConflictIds.TryGetValue(itemId, out conflict);
        }

        internal bool ContainsConflictItem(MergeConflict conflict)
        {
            return mCacheByConflicts.ContainsKey(conflict);
        }

        /// <summary>
        /// Registers the conflict in both directions under a generated id; Dictionary.Add throws if
        /// the conflict is already registered.
        /// </summary>
        internal long AddConflictItem(MergeConflict conflict)
        {
            long nextItemId = GetNextItemId();
            mCacheByConflicts.Add(conflict, nextItemId);
            mCacheByConflictIds.Add(nextItemId, conflict);

            return nextItemId;
        }

        /// <summary>
        /// Uses a caller-chosen id but still raises the count that GetNextItemId relies on; an
        /// explicit id equal to a later generated one makes Add throw.
        /// </summary>
        internal void AddConflictItem(MergeConflict conflict, long itemId)
        {
            mCacheByConflicts.Add(conflict, itemId);
            mCacheByConflictIds.Add(itemId, conflict);
        }

        internal long AddDstDifferenceItem(Difference difference)
        {
            long nextItemId = GetNextItemId();
            mCacheByDstDifferences.Add(difference, nextItemId);
            mCacheByDstDifferenceIds.Add(nextItemId, difference);

            return nextItemId;
        }

        internal long AddSrcDifferenceItem(Difference difference)
        {
            long nextItemId = GetNextItemId();
            mCacheBySrcDifferences.Add(difference, nextItemId);
            mCacheBySrcDifferenceIds.Add(nextItemId, difference);

            return nextItemId;
        }

        /// <summary>
        /// With two conflicts, one destination difference and no source difference, the next id is
        /// 2 + 1 + 0 + 1 = 4.
        /// </summary>
        long GetNextItemId()
        {
            return mCacheByConflicts.Count + mCacheByDstDifferences.Count + mCacheBySrcDifferences.Count + 1;
        }

        Dictionary<long, MergeConflict> mCacheByConflictIds = new Dictionary<long, MergeConflict>();

        Dictionary<MergeConflict, long> mCacheByConflicts = new Dictionary<MergeConflict, long>();

        Dictionary<long, Difference> mCacheByDstDifferenceIds = new Dictionary<long, Difference>();

        Dictionary<Difference, long> mCacheByDstDifferences = new Dictionary<Difference, long>();

        Dictionary<long, Difference> mCacheBySrcDifferenceIds = new Dictionary<long, Difference>();

        Dictionary<Difference, long> mCacheBySrcDifferences = new Dictionary<Difference, long>();
    }
}
