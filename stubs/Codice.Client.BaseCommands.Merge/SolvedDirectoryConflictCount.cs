// Stand-in for SolvedDirectoryConflictCount of the client core (Codice.Client.BaseCommands.Merge): the directory
// conflicts of a merge already solved.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class SolvedDirectoryConflictCount
    {
        public static int Get(MergeResult mergeResult)
        {
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return 0;

            return mergeResult.ResultConflicts.DirectoryConflicts.FindAll(conflict => conflict.IsSolved).Count;
        }
    }
}
