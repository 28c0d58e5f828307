// Stand-in for MergeSolvedFileConflicts of the client core (Codice.Client.BaseCommands.Merge): the file conflicts of a
// merge already solved (by item) and, for a merge-to, their merged contents.
using System.Collections.Generic;

using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    /// <summary>
    /// Contents are keyed by item id alone, so IsResolved ignores the mount; GetMergedContent
    /// throws on unknown items; Clear keeps the current conflict.
    /// </summary>
    public class MergeSolvedFileConflicts
    {
        public void Add(long itemId, byte[] mergedContent)
        {
            mSolved[itemId] = mergedContent;
        }

        public bool IsResolved(MountPointId mountId, long itemId)
        {
            return mSolved.ContainsKey(itemId);
        }

        public byte[] GetMergedContent(long itemId)
        {
            return mSolved[itemId];
        }

        public class CurrentConflict
        {
            public MountPointId MountId;
            public long ItemId;
            public int Num;
        }

        public void SetCurrentConflict(MountPointId mountId, long itemId, int num)
        {
            CurrentConflict current = new CurrentConflict();
            current.MountId = mountId;
            current.ItemId = itemId;
            current.Num = num;
            mCurrent = current;
        }

        public bool TryGetCurrentConflict(out CurrentConflict currentConflict)
        {
            currentConflict = mCurrent;
            return currentConflict != null;
        }

        public void Clear()
        {
            mSolved.Clear();
        }

        volatile CurrentConflict mCurrent;

        readonly Dictionary<long, byte[]> mSolved = new Dictionary<long, byte[]>();
    }
}
