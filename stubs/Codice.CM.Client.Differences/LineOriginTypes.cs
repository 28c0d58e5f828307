// Stand-in for the product's text diff library (Codice.CM.Client.Differences): the contributor a
// line of a combined conflict resolution comes from.
namespace Codice.CM.Client.Differences
{
    public enum LineOriginTypes
    {
        Src,
        Dst
    }
}
