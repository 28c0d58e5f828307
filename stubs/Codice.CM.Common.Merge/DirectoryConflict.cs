// Stand-in for DirectoryConflict of the client core (Codice.CM.Common.Merge): a clash of adds, deletes and moves
// of both contributors, and the way it was solved. Two conflicts are equal when they are of the same kind on the
// same items and paths (so a solved conflict is found again in a new calculation).
namespace Codice.CM.Common.Merge
{
    public class DirectoryConflict : MergeConflict, IKeepSrcDstResolution
    {
        public DirectoryConflictResolveActions Resolution;
        public string NewName;

        public void KeepSource()
        {
            Solve(DirectoryConflictResolveActions.KeepSrcChanges, null);
        }

        public void KeepDestination()
        {
            Solve(DirectoryConflictResolveActions.KeepDstChanges, null);
        }

        public bool IsResolved()
        {
            return IsSolved;
        }

        public void SetAsUnsolved()
        {
            IsSolved = false;
            Resolution = DirectoryConflictResolveActions.None;
            NewName = null;
        }

        public bool HasDestinationResolution()
        {
            return IsSolved && Resolution == DirectoryConflictResolveActions.RenameOnDst;
        }

        public bool ResolutionChangesMergeResult()
        {
            return true;
        }

        protected void Solve(DirectoryConflictResolveActions resolution, string newName)
        {
            IsSolved = true;
            Resolution = resolution;
            NewName = newName;
        }

        public override bool Equals(object obj)
        {
            DirectoryConflict other = obj as DirectoryConflict;
            return other != null && other.GetType() == GetType() &&
                Key(SrcDiff) == Key(other.SrcDiff) && Key(DstDiff) == Key(other.DstDiff);
        }

        public override int GetHashCode()
        {
            return Key(SrcDiff).GetHashCode() ^ Key(DstDiff).GetHashCode();
        }

        static string Key(Difference diff)
        {
            return diff == null ? string.Empty : diff.ItemId + ":" + diff.Path;
        }
    }
}
