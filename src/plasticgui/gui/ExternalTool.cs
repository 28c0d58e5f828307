/*
 * External tool choices: a default, three named tools, or a custom one.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public enum ExternalTool
    {
        Default,
        BeyondCompare,
        KDiff3,
        P4Merge,
        Custom
    }
}
