// Stand-in for FilterShelveToApply of the client core (Codice.Client.BaseCommands.Merge): a shelve merge kept to the
// checked paths.
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public static class FilterShelveToApply
    {
        public static void Filter(MountPointWithPath mount, MergeTreeResult result, List<string> checkedPaths)
        {
            System.Predicate<MergeConflict> notChecked = conflict => !checkedPaths.Contains(
                (conflict.SrcDiff ?? conflict.DstDiff).Path);

            result.FileConflicts.RemoveAll(notChecked);
            result.FilesModifiedOnSource.RemoveAll(notChecked);
            result.DirectoryConflicts.RemoveAll(notChecked);
            result.AddsToApply.RemoveAll(diff => !checkedPaths.Contains(diff.Path));
            result.MovesToApply.RemoveAll(diff => !checkedPaths.Contains(diff.Path));
            result.DeletesToApply.RemoveAll(diff => !checkedPaths.Contains(diff.Path));
        }
    }
}
