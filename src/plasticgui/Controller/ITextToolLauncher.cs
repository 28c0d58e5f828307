/*
 * Launches a text tool; it takes no arguments and returns nothing.
 */
namespace Codice.CM.SemanticMerge.Gui.Controller
{
    public interface ITextToolLauncher
    {
        void LaunchTextTool();
    }
}
