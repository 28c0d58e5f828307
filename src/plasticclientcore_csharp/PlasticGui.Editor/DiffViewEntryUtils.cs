/*
 * Static helpers that flatten difference sets into lists of DiffViewEntry and read item ids,
 * descriptors and kinds from entries. Both GetEntries overloads gather added, changed, deleted and
 * merged entries, and the first can also add those from each merge set. RemoveDuplicates then
 * keeps one entry per item id and drops entries with no id. Item id lookups prefer the left
 * revision and fall back to the right one, with -1 meaning no id was found.
 */
using System.Collections.Generic;

using Codice.CM.Client.Differences;
using Codice.CM.Client.Differences.Graphic;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Differences;
using Codice.Client.Common;

using PlasticGui.WorkspaceWindow.Diff;

using Codice.CM.Common;


namespace PlasticGui.Diff
{
    public static class DiffViewEntryUtils
    {
        public static List<Codice.CM.Common.DiffViewEntry> GetEntries(
            DiffViewDifferencesSet differencesSet,
            bool bIncludeMerges)
        {
            List<Codice.CM.Common.DiffViewEntry> entries = new List<Codice.CM.Common.DiffViewEntry>();

            entries.AddRange(differencesSet.Added);
            entries.AddRange(differencesSet.Changed);
            entries.AddRange(differencesSet.Deleted);
            entries.AddRange(differencesSet.Merged);

            // Merge entries come after the direct ones. Because RemoveDuplicates keeps the last
            // occurrence of an id, a merge entry wins over a direct entry for the same item.
            if (bIncludeMerges)
            {
                foreach (MergedDifferenceSet mergedDifferenceSet in differencesSet.Merges)
                {
                    entries.AddRange(mergedDifferenceSet.MergeAdded);
                    entries.AddRange(mergedDifferenceSet.MergeChanged);
                    entries.AddRange(mergedDifferenceSet.MergeDeleted);
                }
            }

            RemoveDuplicates(entries);

            return entries;
        }


        public static List<DiffViewEntry> GetEntries(
            RefactorDifferencesSet refactorDifferencesSet)
        {
            List<DiffViewEntry> entries = new List<DiffViewEntry>();

            entries.AddRange(refactorDifferencesSet.Added);
            entries.AddRange(refactorDifferencesSet.Changed);
            entries.AddRange(refactorDifferencesSet.Deleted);
            entries.AddRange(refactorDifferencesSet.Merged);

            RemoveDuplicates(entries);

            return entries;
        }

        public static bool IsEqualOrDirectory(DiffViewEntry entry)
        {
            if (IsEquals(entry))
                return true;

            return IsDirectory(entry);
        }

        public static bool IsEquals(DiffViewEntry entry)
        {
            return entry.Type == EnumCodeReviewEntryType.Equal;
        }

        /// <summary>
        /// The left revision decides when present. Otherwise entry.Right is read without a null
        /// check, so the right side must be present in that case.
        /// </summary>
        public static bool IsDirectory(DiffViewEntry entry)
        {
            if (entry.Left != null && entry.Left.Revision != null)
                return entry.Left.DataType == EnumRevisionType.Directory;

            if (entry.Right.Revision != null)
                return entry.Right.DataType == EnumRevisionType.Directory;

            return false;
        }

        public static long GetItemIdFromEntry(DiffViewEntry entry)
        {
            RevisionInfo revInfo = GetRevisionInfoFromEntry(entry);

            if (revInfo == null)
                return -1;

            return revInfo.ItemId;
        }

        /// <summary>
        /// Checks the right side before the left, which is the opposite order from
        /// GetRevisionInfoFromEntry. The plain descriptor sets only RepId and ItemId, so RevId
        /// stays -1, and an xlink descriptor carries no ids at all.
        /// </summary>
        public static DiffViewEntryDescriptor GetItemDescriptorFromEntry(DiffViewEntry entry)
        {
            CodeReviewData reviewData = entry.Right ?? entry.Left;

            if (reviewData == null)
                return null;

            if (reviewData is CodeReviewXlinkData)
            {
                CodeReviewXlinkData xlinkReviewData = (CodeReviewXlinkData)reviewData;

                return new DiffViewXlinkEntryDescriptor
                {
                    XlinkGUID = xlinkReviewData.XlinkGUID,
                    Mount = xlinkReviewData.Mount
                };
            }

            RevisionInfo revInfo = GetRevisionInfoFromEntry(entry);

            if (revInfo == null)
                return null;

            return new DiffViewEntryDescriptor
            {
                RepId = revInfo.RepId,
                ItemId = revInfo.ItemId,
            };
        }

        static RevisionInfo GetRevisionInfoFromEntry(DiffViewEntry entry)
        {
            if (entry.Left != null && entry.Left.Revision != null)
                return entry.Left.Revision;

            if (entry.Right != null && entry.Right.Revision != null)
                return entry.Right.Revision;

            return null;
        }

        /// <summary>
        /// Looks only at the first child of each category and returns the first item id that is
        /// boxed as a long. It returns -1 when there are no categories, every category is empty, or
        /// no first child is a ClientDiffInfo with such an id.
        /// </summary>
        public static long GetItemIdFromCategoryGroup(CategoryGroup categoryGroup)
        {
            if (categoryGroup.Children == null || categoryGroup.Children.Count == 0)
                return -1;

            foreach (ChangeCategory child in categoryGroup.Children)
            {
                if (child.GetChildrenCount() == 0)
                    continue;

                Codice.Utils.ITreeViewNode childNode = child.GetChild(0);

                if (!(childNode is ClientDiffInfo))
                    continue;

                ClientDiffInfo clientDiffInfo =
                    (ClientDiffInfo)childNode;

                if (clientDiffInfo.DiffWithMount.Difference.ItemId is long)
                    return (long)clientDiffInfo.DiffWithMount.Difference.ItemId;
            }

            return -1;
        }

        /// <summary>
        /// Walks backwards, so the last entry for each item id survives and removals do not shift
        /// indexes still to be visited. Example: ids [5, 7, 5] are scanned as 5 (kept), 7 (kept),
        /// then 5 (removed), leaving [7, 5]. Entries with no revision (id -1) are always removed.
        /// </summary>
        static void RemoveDuplicates(List<DiffViewEntry> entries)
        {
            Dictionary<long, object> addedItems = new Dictionary<long, object>();

            for (int i = entries.Count - 1; i >= 0; i--)
            {
                long itemId = GetItemIdFromEntry(entries[i]);

                if (itemId == -1 || addedItems.ContainsKey(itemId))
                {
                    entries.RemoveAt(i);
                    continue;
                }

                addedItems[itemId] = null;
            }
        }
    }
}
