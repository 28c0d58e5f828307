/*
 * Enumerates help actions for pending changes, branch explorer, merge, lock and ignore
 * configuration, downloads and Gluon. Members are numbered implicitly from UpdateWorkspace = 0, so
 * GluonConfigSearch is 21.
 */
namespace PlasticGui.Help.Actions
{
    public enum HelpAction
    {
        UpdateWorkspace,
        PendingChangesOpenOptions,
        PendingChangesRemoveFilter,
        PendingChangesLaunchInProgressMerge,
        PendingChangesUndoChanges,
        BrExOnlyRelevant,
        BrExShowOptions,
        BrExShowLegend,
        BrExShowKeyboardShortcuts,
        MergeProcessAllMerges,
        MergeExplainMerge,
        MergeCloseView,
        OpenConfigureLockRulesPage,
        IgnoreConfCreateUnity,
        IgnoreConfCreateVisualStudio,
        QueryViewClickAdvanced,
        DownloadNewVersion,
        OpenLocksView,
        GluonUpdateWorkspace,
        GluonSwitchWorkspace,
        GluonConfigure,
        GluonConfigSearch
    }
}
