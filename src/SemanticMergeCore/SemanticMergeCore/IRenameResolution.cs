/*
 * Contract with one action, RenameSource, taking the new name as a string.
 */
namespace Codice.CM.SemanticMerge
{
    public interface IRenameResolution
    {
        void RenameSource(string newName);
    }
}
