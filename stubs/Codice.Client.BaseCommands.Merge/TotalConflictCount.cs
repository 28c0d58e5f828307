// Stand-in for TotalConflictCount of the client core (Codice.Client.BaseCommands.Merge): the conflicts of a merge
// still to solve, files and directories.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class TotalConflictCount
    {
        public static int Get(MergeResult mergeResult)
        {
            return mergeResult.ResultConflicts.FileConflicts.FindAll(conflict => !conflict.IsSolved).Count +
                mergeResult.ResultConflicts.GetUnsolvedDirectoryConflicts().Count;
        }
    }
}
