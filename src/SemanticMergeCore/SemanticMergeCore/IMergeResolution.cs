/*
 * Contract with one action, Merge, that receives a declaration text string.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IMergeResolution
    {
        void Merge(string declarationText);
    }
}
