/*
 * Selects whether the preferences tools view shows diff tools or merge tools.
 */
namespace PlasticGui.PreferencesWindow
{
    public enum ToolsViewType
    {
        DiffToolsView,
        MergeToolsView
    }
}
