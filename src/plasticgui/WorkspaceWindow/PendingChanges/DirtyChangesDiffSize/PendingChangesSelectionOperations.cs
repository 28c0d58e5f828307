/*
 * Static helpers that work on pending-change tree nodes. They turn a selection into ChangeInfo or
 * changelist lists and step through the Added category to find entries whose path still exists on
 * disk.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.PendingChanges.Changelists;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class PendingChangesSelectionOperations
    {
        /// <summary>
        /// Keeps input order and skips nodes for which IsChangedNode is false. When
        /// bExcludePrivates is set, private changes are also dropped.
        /// </summary>
        public static List<ChangeInfo> BuildChangeInfos(
            List<PendingChangeInfo> pendingChanges,
            bool bExcludePrivates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (PendingChangeInfo pendingChange in pendingChanges)
            {
                if (!pendingChange.IsChangedNode())
                    continue;

                if (bExcludePrivates && ChangeInfoType.IsPrivate(pendingChange.ChangeInfo))
                    continue;

                result.Add(pendingChange.ChangeInfo);
            }

            return result;
        }

        /// <summary>
        /// Skips nodes with no changelist ancestor and keeps each changelist once, in first-seen
        /// order, using Contains on the list.
        /// </summary>
        public static List<ChangeListInfo> GetInvolvedChangelists(List<PendingChangeInfo> pendingChanges)
        {
            List<ChangeListInfo> changelists = new List<ChangeListInfo>();

            foreach (PendingChangeInfo pendingChange in pendingChanges)
            {
                ChangelistNode changelist = GetChangelistAncestor.ForNode(pendingChange);

                if (changelist == null || changelists.Contains(changelist.ChangelistInfo))
                    continue;

                changelists.Add(changelist.ChangelistInfo);
            }

            return changelists;
        }

        /// <summary>
        /// Scans forward from the index after targetAddedItemIndex. For example, with target 2 and
        /// 5 children it checks 3, then 4, and returns the first entry that exists on disk, or
        /// null.
        /// </summary>
        public static ChangeInfo GetNextExistingAddedItem(
            PendingChangeCategory addedCategory, int targetAddedItemIndex)
        {
            int itemsCount = addedCategory.GetChildrenCount();

            for (int i = targetAddedItemIndex + 1; i < itemsCount; i++)
            {
                ChangeInfo item = GetExistingAddedItem(addedCategory, i);

                if (item != null)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Mirrors the forward search, checking target-1 down to 0.
        /// </summary>
        public static ChangeInfo GetPreviousExistingAddedItem(
            PendingChangeCategory addedCategory, int targetAddedItemIndex)
        {
            for (int i = targetAddedItemIndex - 1; i >= 0; i--)
            {
                ChangeInfo item = GetExistingAddedItem(addedCategory, i);

                if (item != null)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// The index must be in range for GetCurrentChanges. Returns null when the path is neither
        /// an existing directory nor an existing file.
        /// </summary>
        public static ChangeInfo GetExistingAddedItem(PendingChangeCategory addedCategory, int addedItemIndex)
        {
            ChangeInfo addedItem = ((IPendingChangesNode)addedCategory).GetCurrentChanges()[addedItemIndex].ChangeInfo;
            if (Directory.Exists(addedItem.Path) || File.Exists(addedItem.Path))
                return addedItem;

            return null;
        }

        /// <summary>
        /// True only for Added-category changes whose path exists on disk as a file and not as a
        /// directory.
        /// </summary>
        public static bool IsAddedFile(ChangeInfo change)
        {
            return ChangeTypesClassifier.IsInAddedCategory(change.ChangeTypes) &&
                (!Directory.Exists(change.Path) && File.Exists(change.Path));
        }
    }
}
