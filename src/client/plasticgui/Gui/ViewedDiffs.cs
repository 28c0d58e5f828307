/*
 * Remembers which diff entries have been viewed. Entries are grouped per mount point, so equal
 * identifiers in different mounts stay distinct. Xlink changes are keyed by the xlink's GUID and
 * all other differences by the revision's item id. Add and Contains use the same type test to pick
 * the key, so a lookup always searches the collection the entry was stored in. Clean forgets
 * everything.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class ViewedDiffs
    {
        public void Clean()
        {
            mItemIdsByMountPoint.Clear();
            mXlinksGuidsByMountPoint.Clear();
        }

        public void Add(ClientDiffInfo diffInfo)
        {
            // A null entry is ignored, and Contains reports null as not viewed.
            if (diffInfo == null)
                return;

            if (diffInfo.DiffWithMount.Difference is DiffXlinkChanged)
            {
                AddXlinkGuid(mXlinksGuidsByMountPoint, diffInfo.DiffWithMount);
                return;
            }

            AddItemId(mItemIdsByMountPoint, diffInfo.DiffWithMount);
        }

        public bool Contains(ClientDiffInfo diffInfo)
        {
            if (diffInfo == null)
                return false;

            if (diffInfo.DiffWithMount.Difference is DiffXlinkChanged)
                return ContainsXlinkGuid(mXlinksGuidsByMountPoint, diffInfo.DiffWithMount);

            return ContainsItemId(mItemIdsByMountPoint, diffInfo.DiffWithMount);
        }

        static bool ContainsItemId(
           Dictionary<MountPointId, HashSet<long>> itemIdsByMountPoint,
           DiffWithMount diffWithMount)
        {
            // An unknown mount point means nothing from it was viewed; the lookup creates no
            // entry.
            if (!itemIdsByMountPoint.TryGetValue(diffWithMount.Mount.Id, out HashSet<long> itemIds))
                return false;

            // The key is the item id, so any diff for the same item in the same mount counts as
            // viewed.
            return itemIds.Contains(diffWithMount.Difference.RevInfo.ItemId);
        }

        static bool ContainsXlinkGuid(
            Dictionary<MountPointId, HashSet<Guid>> xlinksGuidsByMountPoint,
            DiffWithMount diffWithMount)
        {
            if (!xlinksGuidsByMountPoint.TryGetValue(diffWithMount.Mount.Id, out HashSet<Guid> guids))
                return false;

            return guids.Contains(((DiffXlinkChanged)diffWithMount.Difference).Xlink.GUID);
        }

        static void AddItemId(
            Dictionary<MountPointId, HashSet<long>> itemIdsByMountPoint,
            DiffWithMount diffWithMount)
        {
            // Each mount's set is created the first time an entry from that mount is added.
            if (!itemIdsByMountPoint.TryGetValue(diffWithMount.Mount.Id, out HashSet<long> itemIds))
            {
                itemIds = new HashSet<long>();
                itemIdsByMountPoint.Add(diffWithMount.Mount.Id, itemIds);
            }

            // Adding an already viewed item is a no-op because the set ignores duplicates.
            itemIds.Add(diffWithMount.Difference.RevInfo.ItemId);
        }

        static void AddXlinkGuid(
            Dictionary<MountPointId, HashSet<Guid>> xlinksGuidsByMountPoint,
            DiffWithMount diffWithMount)
        {
            if (!xlinksGuidsByMountPoint.TryGetValue(diffWithMount.Mount.Id, out HashSet<Guid> guids))
            {
                guids = new HashSet<Guid>();
                xlinksGuidsByMountPoint.Add(diffWithMount.Mount.Id, guids);
            }

            guids.Add(((DiffXlinkChanged)diffWithMount.Difference).Xlink.GUID);
        }

        /// <summary>
        /// Item ids of viewed non-xlink diffs, per mount point.
        /// </summary>
        readonly Dictionary<MountPointId, HashSet<long>> mItemIdsByMountPoint =
            new Dictionary<MountPointId, HashSet<long>>();

        /// <summary>
        /// GUIDs of viewed xlink changes, per mount point.
        /// </summary>
        readonly Dictionary<MountPointId, HashSet<Guid>> mXlinksGuidsByMountPoint =
            new Dictionary<MountPointId, HashSet<Guid>>();
    }
}
