// Stand-in for MergeToFileConflictCleaner of the client core (Codice.Client.BaseCommands.Merge.MergeTo): forgets the
// merged contents of a merge-to.
namespace Codice.Client.BaseCommands.Merge.MergeTo
{
    public static class MergeToFileConflictCleaner
    {
        public static void DeleteMergeToFileConflictsLocalData(MergeSolvedFileConflicts solvedFiles)
        {
            solvedFiles.Clear();
        }
    }
}
