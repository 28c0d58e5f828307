/*
 * Action taken on a difference: show it as a diff, match it, or unmatch it.
 */
namespace Codice.CM.SemanticMerge.Gui.Model
{
    public enum DifferenceAction
    {
        Diff,
        Match,
        Unmatch
    }
}
