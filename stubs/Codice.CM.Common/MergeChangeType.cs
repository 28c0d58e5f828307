// Stand-in for MergeChangeType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum MergeChangeType
    {
        Added,
        AddedInOthers,
        All,
        Changed,
        Copied,
        Deleted,
        Merged,
        Modified,
        Moved,
        Updated
    }
}
