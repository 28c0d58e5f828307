// Stand-in for MergeToFileConflictChecker of the client core (Codice.Client.BaseCommands.Merge.MergeTo): whether every
// file conflict of a merge-to has its merged content.
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge.MergeTo
{
    public static class MergeToFileConflictChecker
    {
        public static bool AreMergeToFileConflictsResolved(
            MergeResult mergeResult, MountPointId mountId, MergeSolvedFileConflicts solvedFiles)
        {
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return true;

            return mergeResult.ResultConflicts.FileConflicts.TrueForAll(
                conflict => solvedFiles.IsResolved(mountId, conflict.DstDiff.ItemId));
        }
    }
}
