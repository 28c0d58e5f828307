/*
 * Three kinds of external tool: diff, merge and two-way merge.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public enum ExternalToolType
    {
        Diff,
        Merge,
        TwoWayMerge
    }
}
