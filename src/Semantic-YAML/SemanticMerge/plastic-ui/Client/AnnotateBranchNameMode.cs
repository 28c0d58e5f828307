/*
 * Two modes, None and Normal, for annotate branch names.
 */
namespace Codice.CM.Client.Gui
{
    public enum AnnotateBranchNameMode
    {
        None,
        Normal
    }
}
