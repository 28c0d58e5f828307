// Stand-in for the client's difference viewer (Codice.CM.Client.Differences.Graphic): the contributor a text comes from.
namespace Codice.CM.Client.Differences.Graphic
{
    public enum ContributorTypes
    {
        Source,
        Base,
        Destination,
        Combination
    }
}
