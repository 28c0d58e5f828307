/*
 * Enumerates help entries, with every entry lacking a Gluon prefix coming before all the Gluon
 * ones. They are grouped by workspace explorer, pending changes, branch explorer, query views,
 * cloud edition, merge, sync views, merge links, code review and query user views. Members are
 * numbered implicitly from None = 0 in declaration order, so inserting or reordering one shifts
 * the value of every later member.
 */
namespace PlasticGui.Help
{
    public enum HelpEntry
    {
        /// <summary>
        /// None takes value 0, so a default HelpEntry is None.
        /// </summary>
        None,

        // wkexpl
        PlasticWkExplGeneralHelp,
        PlasticWkExplFullEmpty,
        PlasticWkExplRunUpdate,
        PlasticWkExplExplainSearch,
        PlasticWkExplWorkingOnChangeset,

        /// <summary>
        /// Pending changes entries cover empty state, onboarding, frustration, moved items and
        /// slowness. Gluon repeats twelve of these fifteen names later, all but DotPrivate,
        /// AddedDeleted and MergeInProgress.
        /// </summary>
        PlasticPendingChangesEmptyState,
        PlasticPendingChangesOnboarding,
        PlasticPendingChangesOptionWarningCheckouts,
        PlasticPendingChangesFrustrationFilter,
        PlasticPendingChangesFrustrationRefreshNoFilter,
        PlasticPendingChangesWithAdded,
        PlasticPendingChangesDotPrivate,
        PlasticPendingChangesMovedOnlyFiles,
        PlasticPendingChangesMovedOnlyDirectories,
        PlasticPendingChangesMovedFilesAndDirectories,
        PlasticPendingChangesAddedDeleted,
        PlasticPendingChangesSlowTooManyPrivates,
        PlasticPendingChangesSlowMoveCalculation,
        PlasticPendingChangesSlowFindChanges,
        PlasticPendingChangesMergeInProgress,

        // branch explorer
        BrExNoDataFound,
        /// <summary>
        /// The BrExTip entries share feature names with the branch explorer keys in ConditionKey:
        /// context menu, only relevant, filter branches, custom colors and search.
        /// </summary>
        BrExEmptyRepo,
        BrExSlowRangeTooBig,
        BrExTipUseContextMenu,
        BrExTipOnlyRelevant,
        BrExTipFilterBranches,
        BrExTipCustomColors,
        BrExTipUseTheSearch,
        BrExGeneralIntro,

        // query views
        PlasticLabelsEmptyState,
        PlasticBranchesEmptyState,
        PlasticChangesetsEmptyState,
        PlasticAttributesEmptyState,
        PlasticShelvesEmptyState,
        PlasticSmartLocksGeneralHelp,
        PlasticReposExplained,
        PlasticWorkspacesExplained,

        // cloud edition
        PlasticCloudEditionGeneralHelp,
        PlasticCloudExplained,
        PlasticCloudEmptyOrganization,

        // merge
        PlasticMergeGeneralHelp,
        /// <summary>
        /// Merge entries are split by outcome: no conflicts, conflicts, directory conflicts,
        /// recursive merge, server-side merge finished, or incoming from update or checkin.
        /// </summary>
        PlasticMergeNoConflicts,
        PlasticMergeIncomingFromUpdate,
        PlasticMergeIncomingFromCheckin,
        PlasticMergeWithConflicts,
        PlasticMergeWithDirectoryConflicts,
        PlasticMergeRecursiveMergeDetected,
        PlasticMergeServerSideMergeFinished,

        // sync views
        PlasticSyncViewGeneralHelp,
        PlasticSyncDistributedCloudProject,

        // merge links
        PlasticPendingChangesMerge,
        PlasticPendingChangesMergeEmpty,
        PlasticPendingChangesAllMergeChangesRequired,
        PlasticPendingChangesMergeSingleBranch,

        // CodeReview
        CodeReviewWindowGeneralHelp,
        CodeReviewWindowNewComment,
        CodeReviewWindowWithPendingComments,

        // Workspace explorer
        PlasticWkExplPendingChangesUnityFirstTime,
        /// <summary>
        /// Workspace explorer first-time entries exist only for Unity and Visual Studio.
        /// </summary>
        PlasticWkExplPendingChangesVisualStudioFirstTime,

        // Query user views
        PlasticQueryViewsExplainFilterAndAdvanced,
        PlasticQueryViewsFrustrationCustomQuery,
        PlasticFrustrationFilterEnabled,

        // Gluon
        GluonWkExplGeneralHelp,
        /// <summary>
        /// Gluon workspace explorer entries mirror several Plastic ones, such as FullEmpty and
        /// ExplainSearch, and add configure, history and new-files entries.
        /// </summary>
        GluonWkExplFullEmpty,
        GluonWkExplSuggestConfigure,
        GluonWkExplTipUseHistory,
        GluonWkExplTipUseContextMenu,
        GluonWkExplExplainSearch,
        GluonWkExplExplainUpdate,
        GluonWkExplNewAddedFilesInRepo,

        /// <summary>
        /// Three configure entries tell apart no previous config, an empty config and a previous
        /// config.
        /// </summary>
        GluonConfigureNoPreviousConfig,
        GluonConfigureEmpty,
        GluonConfigurePreviousConfig,

        GluonPendingChangesSlowTooManyPrivates,
        GluonPendingChangesSlowMoveCalculation,
        GluonPendingChangesSlowFindChanges,
        GluonPendingChangesFrustrationFilter,
        GluonPendingChangesFrustrationRefreshNoFilter,
        GluonPendingChangesOnboarding,
        GluonPendingChangesOptionWarningCheckouts,
        GluonPendingChangesEmptyState,
        GluonPendingChangesWithAdded,
        GluonPendingChangesMovedOnlyFiles,
        GluonPendingChangesMovedOnlyDirectories,
        GluonPendingChangesMovedFilesAndDirectories,

        GluonChangesetsEmptyState,
        GluonChangesetsExplainFilterAndAdvanced,

        GluonReposExplained,
        GluonWorkspacesExplained,
        GluonFrustrationFilterEnabled,
        /// <summary>
        /// This is the last member, so its implicit value is the highest in the enum.
        /// </summary>
        GluonQueryViewsFrustrationCustomQuery
    }
}
