/*
 * Contract with two parameterless void actions, KeepSource and KeepDestination.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IKeepSrcDstResolution
    {
        void KeepSource();
        void KeepDestination();
    }
}
