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

        public void AddChanged(Codice.CM.Common.Mount.MountPointWithPath mount, Codice.CM.Common.Merge.DiffChanged diff)
        {
            GetItems(mount).Changed.Add(diff);
        }

        public void AddMoved(Codice.CM.Common.Mount.MountPointWithPath mount, Codice.CM.Common.Merge.DiffMoved diff)
        {
            GetItems(mount).Moved.Add(diff);
        }

        public void AddDeleted(Codice.CM.Common.Mount.MountPointWithPath mount, Codice.CM.Common.Merge.DiffChanged diff)
        {
            GetItems(mount).Deleted.Add(diff);
        }

        public void AddAdded(Codice.CM.Common.Mount.MountPointWithPath mount, Codice.CM.Common.Merge.DiffChanged diff)
        {
            GetItems(mount).Added.Add(diff);
        }

        public bool HasOutOfDateItems()
        {
            return mItemsByMount.Exists(items =>
                items.Added.Count + items.Moved.Count + items.Deleted.Count + items.Changed.Count > 0);
        }

        public void RemoveChanged(Codice.CM.Common.Mount.MountPointId mountId, object itemId)
        {
            foreach (OutOfDateItemsByMount items in mItemsByMount)
            {
                if (items.Mount.Id.Equals(mountId))
                    items.Changed.RemoveAll(diff => itemId.Equals(diff.RevInfo.ItemId));
            }
        }

        OutOfDateItemsByMount GetItems(Codice.CM.Common.Mount.MountPointWithPath mount)
        {
            OutOfDateItemsByMount result = mItemsByMount.Find(items => items.Mount.Id.Equals(mount.Id));
            if (result != null)
                return result;

            result = new OutOfDateItemsByMount();
            result.Mount = mount;
            result.MountPath = mount.MountPath;
            mItemsByMount.Add(result);
            return result;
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
