// Stand-in for the product's text diff library (Codice.CM.Client.Differences): kind of a line difference.
namespace Codice.CM.Client.Differences
{
    public enum DifferenceType
    {
        NotModified,
        Added,
        Changed,
        Deleted,
        Modified
    }
}
