// Stand-in for MergeSolvedFileConflicts of the client core (Codice.Client.BaseCommands.Merge): the file conflicts of a
// merge already solved (by item) and, for a merge-to, their merged contents.
using System.Collections.Generic;

using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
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

        public void Clear()
        {
            mSolved.Clear();
        }

        readonly Dictionary<long, byte[]> mSolved = new Dictionary<long, byte[]>();
    }
}
