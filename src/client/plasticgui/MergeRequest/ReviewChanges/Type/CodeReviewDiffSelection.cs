/*
 * Finds the diff in a list that matches a selected tree item, and turns a diff entry into such a
 * descriptor.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Type
{
    public static class CodeReviewDiffSelection
    {
        public static ClientDiff FindChangeToSelect(
            List<ClientDiff> diffs,
            DiffViewEntryDescriptor selectedItem)
        {
            if (selectedItem == null)
                return null;

            // Xlink descriptors match on the mount and xlink GUID of an xlink-change diff. Other
            // descriptors need the repository id, item id and both changeset ids to match. Null is
            // returned when nothing matches.
            if (selectedItem is DiffViewXlinkEntryDescriptor)
            {
                DiffViewXlinkEntryDescriptor xlinkEntryDescriptor =
                    (DiffViewXlinkEntryDescriptor)selectedItem;

                return diffs.FirstOrDefault(diff =>
                    diff.Mount.Mount.Equals(xlinkEntryDescriptor.Mount) &&
                    diff.Diff is DiffXlinkChanged &&
                    ((DiffXlinkChanged)diff.Diff).Xlink.GUID.Equals(xlinkEntryDescriptor.XlinkGUID));
            }

            return diffs.FirstOrDefault(diff =>
                diff.RepId.Id == selectedItem.RepId.Id &&
                diff.ItemId == selectedItem.ItemId &&
                diff.ChangesetId == selectedItem.ChangesetId &&
                diff.DstChangesetId == selectedItem.DstChangesetId);
        }

        public static DiffViewEntryDescriptor GetSelectedEntryDescriptor(DiffViewEntry diffEntry)
        {
            // A null entry gives a null descriptor, which FindChangeToSelect treats as nothing to
            // select.
            if (diffEntry == null)
                return null;

            return DiffViewEntryUtils.GetItemDescriptorFromEntry(diffEntry);
        }
    }
}
