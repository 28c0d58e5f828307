/*
 * Reduces a selection of incoming merge changes to flags that UpdateIncomingChangesMenu turns into
 * menu operations. For starts every flag at true and clears it on the first item that fails it, so
 * each flag means every selected item satisfies it. Besides category membership, it records
 * whether all items are xlinks and whether each of two directory-conflict diffs applies to every
 * item. An empty list returns every flag false.
 */
using System.Collections.Generic;

using log4net;

using Codice.CM.Common.Merge;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.IncomingChanges
{
    public class SelectedIncomingChangesGroupInfo
    {
        public int SelectedItemsCount;

        /// <summary>
        /// True only when every item is a directory conflict; IsFileConflictsSelection works the
        /// same way for file conflicts.
        /// </summary>
        public bool IsDirectoryConflictsSelection;

        public bool IsFileConflictsSelection;

        /// <summary>
        /// True when no selected item is a directory or file conflict.
        /// </summary>
        public bool IsChangesToApplySelection;

        public bool IsXlink;

        /// <summary>
        /// True only when every item is in the Changed category.
        /// </summary>
        public bool IsChanged;

        public DirectoryConflictDiff DirectoryConflictDiffInfo;

        public class DirectoryConflictDiff
        {
            public bool IsYoursWithIncomingApplicable;

            public bool IsIncomingChangesApplicable;
        }
    }

    public static class GetSelectedIncomingChangesGroupInfo
    {
        public static SelectedIncomingChangesGroupInfo For(List<MergeChangeInfo> incomingChanges)
        {
            // Handled separately because the all-true start below would otherwise report every
            // flag true for zero items.
            if (incomingChanges.Count == 0)
            {
                return new SelectedIncomingChangesGroupInfo
                {
                    SelectedItemsCount = 0,

                    IsDirectoryConflictsSelection = false,
                    IsFileConflictsSelection = false,
                    IsChangesToApplySelection = false,

                    IsXlink = false,
                    IsChanged = false,

                    DirectoryConflictDiffInfo = new SelectedIncomingChangesGroupInfo.DirectoryConflictDiff
                    {
                        IsYoursWithIncomingApplicable = false,
                        IsIncomingChangesApplicable = false
                    }
                };
            }

            SelectedIncomingChangesGroupInfo info = new SelectedIncomingChangesGroupInfo
            {
                SelectedItemsCount = 0,

                IsDirectoryConflictsSelection = true,
                IsFileConflictsSelection = true,
                IsChangesToApplySelection = true,

                IsXlink = true,
                IsChanged = true,

                DirectoryConflictDiffInfo = new SelectedIncomingChangesGroupInfo.DirectoryConflictDiff
                {
                    IsYoursWithIncomingApplicable = true,
                    IsIncomingChangesApplicable = true
                }
            };

            foreach (MergeChangeInfo incomingChange in incomingChanges)
            {
                info.SelectedItemsCount++;

                if (!incomingChange.IsXLink())
                    info.IsXlink = false;

                // Unqualified DirectoryConflictDiff here is the nested static helper at the end of
                // this class, not the data class of the same name.
                if (!DirectoryConflictDiff.IsYoursWithIncomingApplicable(
                        incomingChange))
                    info.DirectoryConflictDiffInfo.IsYoursWithIncomingApplicable = false;

                if (!DirectoryConflictDiff.IsIncomingChangesApplicable(
                        incomingChange))
                    info.DirectoryConflictDiffInfo.IsIncomingChangesApplicable = false;

                // The continue skips the clears below, so IsDirectoryConflictsSelection survives
                // this item. With one directory conflict and one file conflict, each clears the
                // other's flag, and all three category flags end false.
                if (incomingChange.CategoryType == MergeChangesCategory.Type.DirectoryConflicts)
                {
                    info.IsFileConflictsSelection = false;
                    info.IsChangesToApplySelection = false;
                    info.IsChanged = false;
                    continue;
                }

                if (incomingChange.CategoryType == MergeChangesCategory.Type.FileConflicts)
                {
                    info.IsDirectoryConflictsSelection = false;
                    info.IsChangesToApplySelection = false;
                    info.IsChanged = false;
                    continue;
                }

                // Items reaching here are in neither conflict category.
                info.IsDirectoryConflictsSelection = false;
                info.IsFileConflictsSelection = false;

                if (incomingChange.CategoryType ==
                    MergeChangesCategory.Type.Changed)
                    continue;

                info.IsChanged = false;
            }

            return info;
        }

        static class DirectoryConflictDiff
        {
            /// <summary>
            /// True only for evil-twin or add/move conflicts where neither side is a directory.
            /// Items without a directory conflict return false, so any such item in the selection
            /// clears the flag.
            /// </summary>
            internal static bool IsYoursWithIncomingApplicable(
                MergeChangeInfo incomingChange)
            {
                if (incomingChange.DirectoryConflict == null)
                    return false;

                if (incomingChange.DirectoryConflict.SrcDiff.IsDirectory ||
                        incomingChange.DirectoryConflict.DstDiff.IsDirectory)
                    return false;

                if (incomingChange.DirectoryConflict is EvilTwinConflict)
                    return true;

                if (incomingChange.DirectoryConflict is AddMoveConflict)
                    return true;

                return false;
            }

            /// <summary>
            /// True only for a change/delete conflict with IsChangeDelete set and neither side a
            /// directory.
            /// </summary>
            internal static bool IsIncomingChangesApplicable(
                MergeChangeInfo incomingChange)
            {
                if (incomingChange.DirectoryConflict == null)
                    return false;

                if (incomingChange.DirectoryConflict.SrcDiff.IsDirectory ||
                        incomingChange.DirectoryConflict.DstDiff.IsDirectory)
                    return false;

                if (!(incomingChange.DirectoryConflict is ChangeDeleteConflict))
                    return false;

                ChangeDeleteConflict conflict = (ChangeDeleteConflict)
                    incomingChange.DirectoryConflict;

                return conflict.IsChangeDelete;
            }
        }
    }
}
