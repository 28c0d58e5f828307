// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): kind of a moved-text conflict.
namespace Codice.CM.Client.Differences.Merge
{
    public enum XMergeConflictType
    {
        None,
        SourceMoved,
        DestinationMoved,
        Unknown
    }
}
