// Stand-in for MergeTreeResult of the client core (Codice.CM.Common.Merge): the file and directory conflicts a
// merge found.
using System.Collections.Generic;

namespace Codice.CM.Common.Merge
{
    public class MergeTreeResult
    {
        public List<MergeConflict> FileConflicts = new List<MergeConflict>();
        public List<MergeConflict> DirectoryConflicts = new List<MergeConflict>();

        public List<MergeConflict> GetUnsolvedDirectoryConflicts()
        {
            return DirectoryConflicts.FindAll(conflict => !conflict.IsSolved);
        }
    }
}
