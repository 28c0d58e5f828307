/*
 * Reduces a selection of incoming changes to a few flags, then maps those flags to the
 * context-menu operations to offer. For starts each flag as true and clears it on the first item
 * that breaks it, so a flag stays true only when every selected item qualifies. An empty selection
 * leaves all flags false. A selection that mixes conflicts with other changes clears both
 * selection kinds, and GetAvailableMenuOperations turns that into None.
 */
using System;
using System.Collections.Generic;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class SelectedIncomingChangesGroupInfo
    {
        public int SelectedItemsCount;
        /// <summary>
        /// True only when every selected item is in the Conflicted category.
        /// </summary>
        public bool IsFileConflictsSelection;
        /// <summary>
        /// True only when no selected item is in the Conflicted category.
        /// </summary>
        public bool IsChangesToApplySelection;
        public bool IsXlink;
        public bool IsChanged;

        public SelectedIncomingChangesGroupInfo()
        {
        }
    }

    public static class GetSelectedIncomingChangesGroupInfo
    {
        public static SelectedIncomingChangesGroupInfo For(List<IncomingChangeInfo> incomingChanges)
        {
            if (incomingChanges.Count == 0)
                return new SelectedIncomingChangesGroupInfo()
                    {
                        SelectedItemsCount = 0,
                        IsFileConflictsSelection = false,
                        IsChangesToApplySelection = false,
                        IsXlink = false,
                        IsChanged = false
                    };

            var result = new SelectedIncomingChangesGroupInfo()
                {
                    SelectedItemsCount = 0,
                    IsFileConflictsSelection = true,
                    IsChangesToApplySelection = true,
                    IsXlink = true,
                    IsChanged = true
                };

            foreach (IncomingChangeInfo incomingChange in incomingChanges)
            {
                result.SelectedItemsCount++;

                if (!incomingChange.IsXLink())
                    result.IsXlink = false;

                // A conflict rules out both the apply-changes and the changed flags, and the rest
                // of the checks are skipped for it.
                if (incomingChange.CategoryType == IncomingChangeCategory.Type.Conflicted)
                {
                    result.IsChangesToApplySelection = false;
                    result.IsChanged = false;
                    continue;
                }

                // For example, one Changed item and one Moved item end with
                // IsFileConflictsSelection false, IsChangesToApplySelection true and IsChanged
                // false.
                result.IsFileConflictsSelection = false;

                if (incomingChange.CategoryType != IncomingChangeCategory.Type.Changed)
                    result.IsChanged = false;
            }
            return result;
        }
    }

    public static class UpdateIncomingChangesMenu
    {
        public static IncomingChangesMenuOperations GetAvailableMenuOperations(
            SelectedIncomingChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return IncomingChangesMenuOperations.None;

            // A mixed selection of conflicts and other changes offers no operations.
            if (!info.IsFileConflictsSelection && !info.IsChangesToApplySelection)
                return IncomingChangesMenuOperations.None;

            if (info.IsFileConflictsSelection)
                return GetOperationsForFileConflicts(info);

            return GetOperationsForChangesToApplySelection(info);
        }

        static IncomingChangesMenuOperations GetOperationsForFileConflicts(
            SelectedIncomingChangesGroupInfo info)
        {
            if (info.SelectedItemsCount == 0)
                return IncomingChangesMenuOperations.None;

            var result =
                IncomingChangesMenuOperations.MergeContributors |
                IncomingChangesMenuOperations.MergeKeepingSourceChanges |
                IncomingChangesMenuOperations.MergeKeepingWorkspaceChanges |
                IncomingChangesMenuOperations.CopyFilePath;

            // Several conflicts, or xlink items, get only the merge and copy operations. Both diff
            // operations are added only for a single conflict that is not an xlink.
            if (info.SelectedItemsCount > 1 || info.IsXlink)
                return result;

            result |=
                IncomingChangesMenuOperations.DiffYoursWithIncoming |
                IncomingChangesMenuOperations.DiffIncomingChanges;

            return result;
        }

        static IncomingChangesMenuOperations GetOperationsForChangesToApplySelection(
            SelectedIncomingChangesGroupInfo info)
        {
            IncomingChangesMenuOperations result =
                IncomingChangesMenuOperations.CopyFilePath;

            // Diff is offered only for a single item in the Changed category. Any other selection
            // gets copy path only.
            if (info.SelectedItemsCount != 1)
                return result;

            if (info.IsChanged)
                result |= IncomingChangesMenuOperations.DiffIncomingChanges;

            return result;
        }
    }
}
