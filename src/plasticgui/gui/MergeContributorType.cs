/*
 * Side to keep, or None, which Program's Merge treats as left unsolved by the configuration.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public enum MergeContributorType
    {
        None,
        KeepSource,
        KeepDestination
    }
}
