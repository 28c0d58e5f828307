using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common.Merge;
using Codice.Client.Commands;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public static class CodeReviewDiffSelection
    {
        /// <summary>
        /// Finds the diff to preselect for a descriptor, and the first match wins. A null
        /// descriptor, or no match, gives null.
        /// </summary>
        public static ClientDiff FindChangeToSelect(
            List<ClientDiff> diffs,
            DiffViewEntryDescriptor selectedItem)
        {
            if (selectedItem == null)
            {
                return null;
            }

            if (selectedItem is DiffViewXlinkEntryDescriptor xlinkEntryDescriptor)
            {
                // Xlink descriptors match only DiffXlinkChanged diffs with the same mount and
                // xlink GUID. The type pattern also guards the access to Xlink.
                return diffs.FirstOrDefault(diff => 
                    diff.Mount.Mount.Equals(xlinkEntryDescriptor.Mount)
                    && diff.Diff is DiffXlinkChanged diffXlinkChanged
                    && diffXlinkChanged.Xlink.GUID.Equals(xlinkEntryDescriptor.XlinkGUID));
                    
            }
            
            // Any other descriptor matches by repository item id alone. The mount is not compared.
            return diffs.FirstOrDefault(diff => diff.Change.RepItem.Id == selectedItem.ItemId);
        }

        /// <summary>
        /// Turns a diff entry back into a descriptor, so a selection can later be found again with
        /// FindChangeToSelect. A null entry gives null.
        /// </summary>
        public static DiffViewEntryDescriptor GetSelectedEntryDescriptor(Codice.CM.Common.DiffViewEntry diffEntry)
        {
            if (diffEntry == null)
            {
                return null;
            }

            return DiffViewEntryUtils.GetItemDescriptorFromEntry(diffEntry);
        }
    }
}
