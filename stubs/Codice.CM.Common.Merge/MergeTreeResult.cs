// Stand-in for MergeTreeResult of the client core (Codice.CM.Common.Merge): the file and directory conflicts and the
// changes a merge found.
using System.Collections.Generic;

namespace Codice.CM.Common.Merge
{
    public class MergeTreeResult
    {
        public MergeConflictArray FileConflicts = new MergeConflictArray();
        public MergeConflictArray DeleteChangeConflicts = new MergeConflictArray();
        public MergeConflictArray ChangeDeleteConflicts = new MergeConflictArray();
        public MergeConflictArray FilesModifiedOnSource = new MergeConflictArray();
        public List<DiffChanged> AddsToApply = new List<DiffChanged>();
        public List<Difference> DeletesToApply = new List<Difference>();
        public List<MergeConflict> DirectoryConflicts = new List<MergeConflict>();

        public List<MergeConflict> GetUnsolvedDirectoryConflicts()
        {
            return DirectoryConflicts.FindAll(conflict => !conflict.IsSolved);
        }
    }
}
