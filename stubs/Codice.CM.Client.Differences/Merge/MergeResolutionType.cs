// Stand-in for the product's text merge library (Codice.CM.Client.Differences.Merge): how a merge is resolved.
namespace Codice.CM.Client.Differences.Merge
{
    public enum MergeResolutionType
    {
        Automatic,
        Force,
        Manual,
        OnlyDst,
        OnlyOne,
        OnlySrc,
        Try,
        xmerge
    }
}
