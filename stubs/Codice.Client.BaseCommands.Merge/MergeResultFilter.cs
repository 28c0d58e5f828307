// Stand-in for MergeResultFilter of the client core (Codice.Client.BaseCommands.Merge): a merge result kept to the
// paths the user selected.
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    /// <summary>
    /// No selected paths returns the input; otherwise a new result keeps ancestors, status and only
    /// items at or under a selected path, whatever bIncludeChildren says: /src keeps /src/a.cs, not
    /// /srcx/a.cs.
    /// </summary>
    public static class MergeResultFilter
    {
        public static MergeResult FilterChangedOnSourceAndDestination(
            MergeResult mergeResult, MountPointWithPath mount, List<string> selectedPaths, bool bIncludeChildren)
        {
            if (selectedPaths == null || selectedPaths.Count == 0)
                return mergeResult;

            MergeTreeResult source = mergeResult.ResultConflicts;
            MergeTreeResult filtered = new MergeTreeResult();
            System.Predicate<MergeConflict> selected = conflict => IsSelected(conflict.SrcDiff ?? conflict.DstDiff, selectedPaths);

            filtered.FileConflicts.AddRange(source.FileConflicts.FindAll(selected));
            filtered.FilesModifiedOnSource.AddRange(source.FilesModifiedOnSource.FindAll(selected));
            filtered.DirectoryConflicts.AddRange(source.DirectoryConflicts.FindAll(selected));
            filtered.AddsToApply.AddRange(source.AddsToApply.FindAll(diff => IsSelected(diff, selectedPaths)));
            filtered.MovesToApply.AddRange(source.MovesToApply.FindAll(diff => IsSelected(diff, selectedPaths)));
            filtered.DeletesToApply.AddRange(source.DeletesToApply.FindAll(diff => IsSelected(diff, selectedPaths)));

            MergeResult result = new MergeResult();
            result.AncestorCsetIds = mergeResult.AncestorCsetIds;
            result.ResultStatus = mergeResult.ResultStatus;
            result.ResultConflicts = filtered;
            return result;
        }

        static bool IsSelected(Difference diff, List<string> selectedPaths)
        {
            return selectedPaths.Exists(path => diff.Path == path || diff.Path.StartsWith(path.TrimEnd('/') + "/"));
        }
    }
}
