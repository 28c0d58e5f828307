/*
 * Four kinds of difference: added, deleted, changed or moved.
 */
namespace Codice.CM.SemanticMerge
{
    public enum DifferenceType
    {
        Added,
        Deleted,
        Changed,
        Moved
    }
}
