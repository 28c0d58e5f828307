// Stand-in for OutOfDateItems of the client core (Codice.CM.Common.Update.Partial), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common.Partial;

namespace Codice.CM.Common.Update.Partial
{
    public class OutOfDateItems
    {
        public bool HasConflicts()
        {
            return mFileConflicts.Count > 0;
        }

        public List<OutOfDateItemsByMount> GetOutOfDateItemsByMountList(IComparer<string> pathSorter)
        {
            List<OutOfDateItemsByMount> result = new List<OutOfDateItemsByMount>(mItemsByMount);
            result.Sort((a, b) => pathSorter.Compare(a.MountPath, b.MountPath));
            return result;
        }

        public void AddItemsByMount(OutOfDateItemsByMount items)
        {
            mItemsByMount.Add(items);
        }

        public void AddFileConflict(GluonFileConflict conflict)
        {
            mFileConflicts.Add(conflict);
        }

        public List<GluonFileConflict> GetFileConflicts()
        {
            return mFileConflicts;
        }

        readonly List<OutOfDateItemsByMount> mItemsByMount = new List<OutOfDateItemsByMount>();
        readonly List<GluonFileConflict> mFileConflicts = new List<GluonFileConflict>();
    }
}
