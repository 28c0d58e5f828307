// Stand-in for DirectoryConflictResolveActions of the client core (Codice.CM.Common.Merge): how a directory conflict is solved.
namespace Codice.CM.Common.Merge
{
    public enum DirectoryConflictResolveActions
    {
        None,
        KeepSrcChanges,
        KeepDstChanges,
        RenameOnDst
    }
}
