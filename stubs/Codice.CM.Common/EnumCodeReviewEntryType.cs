// Stand-in for EnumCodeReviewEntryType of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum EnumCodeReviewEntryType
    {
        Added,
        Changed,
        Deleted,
        Moved,
        Left,
        Equal
    }
}
