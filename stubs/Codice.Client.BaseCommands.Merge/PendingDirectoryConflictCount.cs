// Stand-in for PendingDirectoryConflictCount of the client core (Codice.Client.BaseCommands.Merge): the directory
// conflicts of a merge still to solve.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class PendingDirectoryConflictCount
    {
        public static int Get(MergeResult mergeResult)
        {
            if (mergeResult == null || mergeResult.ResultConflicts == null)
                return 0;

            return mergeResult.ResultConflicts.GetUnsolvedDirectoryConflicts().Count;
        }
    }
}
