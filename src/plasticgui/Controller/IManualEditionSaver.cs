/*
 * Saves text that the user edited by hand as the merge result.
 */
namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public interface IManualEditionSaver
    {
        void SaveResultFileManualEdition(string resultText);
    }
}
