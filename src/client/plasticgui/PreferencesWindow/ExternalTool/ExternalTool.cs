/*
 * Which external diff or merge tool is chosen, including Default and Custom.
 */
namespace PlasticGui.PreferencesWindow
{
    public enum ExternalTool
    {
        Default,
        FileMerge,
        KDiff3,
        SemanticMerge,
        UnitySmartMerge,
        Custom
    }
}
