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
        public MergeConflictArray WritableXlinkConflicts = new MergeConflictArray();
        public List<DiffMoved> MovesToApply = new List<DiffMoved>();
        public List<Difference> FSProtectionsToApply = new List<Difference>();
        public List<DiffChanged> DiscardedChangedsWarnings = new List<DiffChanged>();
        public List<DiffMoved> DiscardedMovesWarnings = new List<DiffMoved>();
        public List<DiffChanged> DiscardedDeletesWarnings = new List<DiffChanged>();
        public List<DiffChanged> DiscardedAddsWarnings = new List<DiffChanged>();
        public List<DiffChanged> DiscardedFSProtectionsWarnings = new List<DiffChanged>();
        public List<DeleteDeleteWarning> DeleteDeleteWarnings = new List<DeleteDeleteWarning>();
        public List<PathInConflictWarning> PathInConflicWarnings = new List<PathInConflictWarning>();

        public List<MergeConflict> EvilTwins
        {
            get { return DirectoryConflicts.FindAll(c => c is EvilTwinConflict && !((EvilTwinConflict)c).IsMovedEvilTwin); }
        }

        public List<MergeConflict> MovedEvilTwins
        {
            get { return DirectoryConflicts.FindAll(c => c is EvilTwinConflict && ((EvilTwinConflict)c).IsMovedEvilTwin); }
        }

        public List<MergeConflict> AddMoveConflicts
        {
            get { return DirectoryConflicts.FindAll(c => c is AddMoveConflict && ((AddMoveConflict)c).IsAddMove); }
        }

        public List<MergeConflict> MoveAddConflicts
        {
            get { return DirectoryConflicts.FindAll(c => c is AddMoveConflict && !((AddMoveConflict)c).IsAddMove); }
        }

        public List<MergeConflict> CyleMoveConflicts
        {
            get { return DirectoryConflicts.FindAll(c => c is CycleMoveConflict); }
        }

        public List<MergeConflict> MoveDeleteConflicts
        {
            get { return DirectoryConflicts.FindAll(c => c is MoveDeleteConflict && ((MoveDeleteConflict)c).IsMoveDelete); }
        }

        public List<MergeConflict> DeleteMoveConflicts
        {
            get { return DirectoryConflicts.FindAll(c => c is MoveDeleteConflict && !((MoveDeleteConflict)c).IsMoveDelete); }
        }

        public List<MergeConflict> GetSolvedDirectoryConflicts()
        {
            return DirectoryConflicts.FindAll(conflict => conflict.IsSolved);
        }

        public List<MergeConflict> GetAllDirectoryConflicts()
        {
            return new List<MergeConflict>(DirectoryConflicts);
        }

        public MergeTreeResult Clone()
        {
            MergeTreeResult result = (MergeTreeResult)MemberwiseClone();
            result.FileConflicts = new MergeConflictArray();
            result.FileConflicts.AddRange(FileConflicts);
            result.FilesModifiedOnSource = new MergeConflictArray();
            result.FilesModifiedOnSource.AddRange(FilesModifiedOnSource);
            result.AddsToApply = new List<DiffChanged>(AddsToApply);
            result.DeletesToApply = new List<Difference>(DeletesToApply);
            result.DirectoryConflicts = new List<MergeConflict>(DirectoryConflicts);
            result.MovesToApply = new List<DiffMoved>(MovesToApply);
            return result;
        }

        public bool HasConflicts()
        {
            return FileConflicts.Count > 0 || DirectoryConflicts.Count > 0;
        }

        public List<MergeConflict> GetUnsolvedDirectoryConflicts()
        {
            return DirectoryConflicts.FindAll(conflict => !conflict.IsSolved);
        }
    }
}
