// Stand-in for IKeepSrcDstResolution of the client core (Codice.CM.Common.Merge): a conflict solved by keeping one side.
namespace Codice.CM.Common.Merge
{
    public interface IKeepSrcDstResolution
    {
        void KeepSource();

        void KeepDestination();
    }
}
