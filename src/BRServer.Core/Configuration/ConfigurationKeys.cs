/*
 * String constants naming configuration sections, configuration file names and the dotted keys
 * used in those files. Many keys are built by constant concatenation, so changing a shared prefix
 * such as FILTERS_TAG shifts every key built from it.
 */
namespace PlasticGui.WorkspaceWindow.Configuration
{
    internal static class ConfigurationKeys
    {
        /// <summary>
        /// Section names, kept separate from the dotted key constants below.
        /// </summary>
        internal const string DEFAULT_SECTION = "Default";
        internal const string DATE_FILTERS_SECTION = "DateFilters";
        internal const string USER_FILTERS_SECTION = "UserFilters";
        internal const string BRANCH_FILTERS_SECTION = "BranchFilters";

        /// <summary>
        /// Two file names that differ only in extension; both also appear in BREX_ALL_CONFIG_FILES.
        /// </summary>
        internal const string BREX_CONFIG_FILE = "branchexplorer.conf";
        internal const string WINDOWS_BREX_CONFIG_FILE = "branchexplorer.cfg";

        /// <summary>
        /// An array cannot be const, hence static readonly. It holds four names, two of them the
        /// constants above, so renaming those constants updates this list as well.
        /// </summary>
        internal static readonly string[] BREX_ALL_CONFIG_FILES =
            new string[]
            {
                "plastic.workspaceui",
                "plastic.branchexplorer",
                BREX_CONFIG_FILE,
                WINDOWS_BREX_CONFIG_FILE,
            };

        /// <summary>
        /// Shared prefix for the rule, date, user and branch key families below; it keeps its
        /// trailing dot so that suffixes join directly.
        /// </summary>
        internal const string FILTERS_TAG = "filters.";
        internal const string RULE_TAG = FILTERS_TAG + "conditional.";
        /// <summary>
        /// Resolves to "filters.conditional.numrules".
        /// </summary>
        internal const string NUMRULES_TAG = RULE_TAG + "numrules";

        /// <summary>
        /// Holds a {0} composite-format slot and ends with a dot; formatting with index 3 yields
        /// "filters.conditional.rule3.".
        /// </summary>
        internal const string SINGLE_RULE_TAG = RULE_TAG + "rule{0}.";

        /// <summary>
        /// Bare suffixes with no prefix of their own. RULE_OPTIONS_HEADER contains a dot itself, so
        /// it adds two key segments rather than one.
        /// </summary>
        internal const string RULE_ENABLED_HEADER = "enabled";
        internal const string RULE_TYPE_HEADER = "type";
        internal const string RULE_DESCRIPTION_HEADER = "description";
        internal const string BRANCHES_QUERY_HEADER = "branches_query";
        internal const string CHANGESETS_QUERY_HEADER = "changesets_query";
        internal const string LABELS_QUERY_HEADER = "labels_query";
        internal const string RULE_COLOR_HEADER = "color";
        internal const string RULE_OPTIONS_HEADER = "related.branches";

        /// <summary>
        /// Textual rule type values, stored as plain strings rather than as the Rule.Type enum
        /// names.
        /// </summary>
        internal const string NON_INTEGRATED_BRANCHES_RULE_TYPE = "non_integrated_branches";
        internal const string SIMPLE_QUERY_RULE_TYPE = "simple_query";
        internal const string CURRENT_SELECTOR_BRANCH_RULE_TYPE = "current_selector_branch";
        internal const string EXCLUSION_RULE_TYPE = "exclusion_rule";
        internal const string INCLUSION_RULE_TYPE = "inclusion_rule";

        /// <summary>
        /// Date, user and branch filters share one shape: a count key
        /// "filters.&lt;kind&gt;.numfilters" and per-item keys such as "filters.date.filter2.data"
        /// once {0} is formatted with 2.
        /// </summary>
        internal const string DATE_FILTERS_TAG = FILTERS_TAG + "date.";
        internal const string NUM_DATE_FILTERS_TAG = DATE_FILTERS_TAG + "numfilters";
        internal const string SINGLE_DATE_FILTER_TAG = DATE_FILTERS_TAG + "filter{0}.data";

        internal const string USER_FILTERS_TAG = FILTERS_TAG + "user.";
        internal const string NUM_USER_FILTERS_TAG = USER_FILTERS_TAG + "numfilters";
        internal const string SINGLE_USER_FILTER_TAG = USER_FILTERS_TAG + "filter{0}.data";

        internal const string BRANCH_FILTERS_TAG = FILTERS_TAG + "branch.";
        internal const string NUM_BRANCH_FILTERS_TAG = BRANCH_FILTERS_TAG + "numfilters";
        internal const string SINGLE_BRANCH_FILTER_TAG = BRANCH_FILTERS_TAG + "filter{0}.data";

        /// <summary>
        /// Per-view filter keys start with "filter." (singular), so they do not share FILTERS_TAG
        /// and are unaffected by changes to it.
        /// </summary>
        internal const string BRANCHES_VIEW_DATE_FILTER = "filter.branchesview.date";
        internal const string BRANCHES_VIEW_BRANCH_FILTER = "filter.branchesview.branch";
        internal const string BRANCHES_VIEW_USER_FILTER = "filter.branchesview.user";

        internal const string CHANGESETS_VIEW_DATE_FILTER = "filter.changesetsview.date";
        internal const string CHANGESETS_VIEW_BRANCH_FILTER = "filter.changesetsview.branch";
        internal const string CHANGESETS_VIEW_USER_FILTER = "filter.changesetsview.user";

        internal const string LABELS_VIEW_DATE_FILTER = "filter.labelsview.date";
        internal const string LABELS_VIEW_BRANCH_FILTER = "filter.labelsview.branch";
        internal const string LABELS_VIEW_USER_FILTER = "filter.labelsview.user";

        /// <summary>
        /// The attributes view has only date and user keys, and the shelves view below has only
        /// branch and user keys, so not every view stores every filter kind.
        /// </summary>
        internal const string ATTRIBUTES_VIEW_DATE_FILTER = "filter.attributesview.date";
        internal const string ATTRIBUTES_VIEW_USER_FILTER = "filter.attributesview.user";

        /// <summary>
        /// Six keys, matching the six fields of CodeReviewFilters by name.
        /// </summary>
        internal const string CODE_REVIEWS_VIEW_DATE_FILTER = "filter.codereviewsview.date";
        internal const string CODE_REVIEWS_VIEW_USER_FILTER = "filter.codereviewsview.user";
        internal const string CODE_REVIEWS_VIEW_STATUS_FILTER = "filter.codereviewsview.status";
        internal const string CODE_REVIEWS_VIEW_REVIEWER_FILTER = "filter.codereviewsview.reviewer";
        internal const string CODE_REVIEWS_VIEW_REVIEWERS_STATUS_FILTER = "filter.codereviewsview.reviewersstatus";
        internal const string CODE_REVIEWS_VIEW_MERGE_REQUEST_STATUS_FILTER = "filter.codereviewsview.mergerequeststatus";

        internal const string SHELVES_VIEW_BRANCH_FILTER = "filter.shelvesview.branch";
        internal const string SHELVES_VIEW_USER_FILTER = "filter.shelvesview.user";

        /// <summary>
        /// Panel visibility, tab index, zoom and legend keys, one for each of the matching scalar
        /// fields of WorkspaceUIConfiguration.
        /// </summary>
        internal const string DIS_OPTIONSPANEL_VISIBLE = "display.optionspanel.visible";
        internal const string DIS_OPTIONSPANEL_VISIBLE_TAB_INDEX = "display.optionspanel.visibletabindex";
        internal const string DIS_NAVIGATOR_VISIBLE = "display.navigator.visible";
        internal const string DIS_CHANGESTATS_VISIBLE = "display.changestats.visible";
        internal const string DIS_PROPERTIES_ZOOM = "display.properties.zoom";
        internal const string DIS_LEGEND_VISIBLE = "display.properties.legend";

        /// <summary>
        /// Keys under "display.options." that are not tied to a single view.
        /// </summary>
        internal const string DRAW_BRANCHES = "display.options.draw_branches";
        internal const string DRAW_MERGELINKS = "display.options.draw_merge_links";
        internal const string DRAW_CROSSBRANCH_CSET_LINKS = "display.options.draw_crossbranch_changeset_links";
        internal const string DRAW_LABELS = "display.options.draw_labels";
        internal const string DRAW_TASK_INFO = "display.options.draw_taskinfo";
        internal const string DRAW_CHANGESET_COMMENTS = "display.options.draw_changeset_comments";
        internal const string DRAW_CHANGESET_NUMBERS = "display.options.draw_changeset_numbers";
        internal const string DRAW_ONLY_RELEVANT_CSETS = "display.options.draw_only_relevant_changesets";
        internal const string DRAW_ONLY_PENDING_TO_MERGE_BRANCHES = "display.options.draw_only_pending_to_merge_branches";
        internal const string DRAW_RELATED_BRANCHES = "display.options.draw_related_branches";
        internal const string SHOW_HIDDEN_BRANCHES = "display.options.show_hidden_branches";
        internal const string START_DATE = "display.options.start_date";
        internal const string END_DATE = "display.options.end_date";
        internal const string END_DATE_ENABLEMENT = "display.options.end_date_enablement";
        internal const string BRANCH_LEVEL_FILTER = "display.options.branch_level_filter";

        internal const string LAYOUT_MODE = "display.options.layout_mode";
        internal const string CSET_COLOR_MODE = "display.options.changeset_color";
        internal const string DISPLAY_USER_AVATAR = "display.options.display_user_avatar";
        internal const string DISPLAY_DAG_MERGELINKS = "display.options.dag_mergelinks";
        internal const string SHOW_PARENT_TO_CHILD_ARROWS = "display.options.show_parent_to_child_arrows";
        internal const string SHOW_FULL_BRANCH_NAMES = "display.options.full_branch_names";
        internal const string SHOW_EXCLUDED_REPLICATION_SOURCES = "display.options.show_excluded_replication_sources";

        /// <summary>
        /// These keys end in single words with no separator, unlike the underscore-separated draw_
        /// keys above.
        /// </summary>
        internal const string TIME_SINCE = "display.options.timesince";
        internal const string DATE_FILTER_NAME = "display.options.datefiltername";
        internal const string DATE_FILTER = "display.options.datefilter";
        internal const string USER_FILTER = "display.options.userfilter";
        internal const string BRANCH_FILTER = "display.options.branchfilter";
    }
}
