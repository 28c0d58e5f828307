// Stand-in for PartialUpdateFilter of the client core (Codice.Client.GameUI.Update): keeps the out-of-date items
// under the selected paths.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Update.Partial;
using Codice.Client.Common;

namespace Codice.Client.GameUI.Update
{
    public static class PartialUpdateFilter
    {
        public static void FilterFullyCheckedDirectories(
            List<FullyCheckedDirectory> fullyCheckedDirs, SelectedItemsCache selectedCache)
        {
        }

        public static void FilterSelectedOutOfDateItems(
            string wkPath, OutOfDateItems outOfDateItems, SelectedItemsCache selectedCache,
            bool bIncludeParents, List<ErrorMessage> errors, IComparer<string> pathSorter)
        {
            Predicate<Difference> notSelected = diff => !selectedCache.IsSelected(
                WorkspacePath.GetWorkspacePathFromCmPath(wkPath, diff.Path, System.IO.Path.DirectorySeparatorChar)) &&
                !(diff is DiffMoved && selectedCache.IsSelected(WorkspacePath.GetWorkspacePathFromCmPath(
                    wkPath, ((DiffMoved)diff).SrcPath, System.IO.Path.DirectorySeparatorChar)));

            foreach (OutOfDateItemsByMount items in outOfDateItems.GetOutOfDateItemsByMountList(pathSorter))
            {
                items.Added.RemoveAll(notSelected);
                items.Changed.RemoveAll(notSelected);
                items.Deleted.RemoveAll(notSelected);
                items.Moved.RemoveAll(notSelected);
            }

            outOfDateItems.GetFileConflicts().RemoveAll(conflict => !selectedCache.IsSelected(
                WorkspacePath.GetWorkspacePathFromCmPath(wkPath, conflict.CmPath, System.IO.Path.DirectorySeparatorChar)));
        }
    }
}
