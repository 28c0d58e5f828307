/*
 * Saves the workspace window's UI settings into a configuration file. Write is the entry point. It
 * fills the "Default" section with the branch explorer display options, the conditional rules,
 * panel visibility, zoom and each list view's filters. It then writes the saved date, user and
 * branch filter lists into sections of their own and saves the file once, at the end. Lists are
 * flattened into a count key plus indexed keys. Filters become strings through their types' static
 * Serialize methods. Enums are stored as numbers or as text, depending on the key.
 */
using System.Collections.Generic;
using System.Globalization;

using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Utils;
using CodiceApp;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public class WorkspaceUIConfigurationWriter
    {
        /// <summary>
        /// Every value is set on sections taken from configFile, and only then does the single Save
        /// call run, so the caller passes a fully populated config. The config and its nested
        /// settings (DisplayOptions, Rules, the per-view filter groups and the three filter lists)
        /// are read directly, so they must be non-null.
        /// </summary>
        public static void Write(
            WorkspaceUIConfiguration config,
            ConfigurationFile configFile)
        {
            // Display options, conditional rules, panel state and per-view filters all share this
            // one section, so key names must stay distinct across the helpers that write into it.
            ConfigurationSection defaultSection =
                configFile.GetSection("Default");

            WriteDisplayOptions(defaultSection, config.DisplayOptions);
            WriteRules(defaultSection, config.Rules);

            defaultSection.SetBool(
                "display.optionspanel.visible",
                config.IsOptionsPanelVisible);

            defaultSection.SetInt(
                "display.optionspanel.visibletabindex",
                config.VisibleOptionsTabIndex);

            defaultSection.SetBool(
                "display.navigator.visible",
                config.IsNavigatorPanelVisible);

            defaultSection.SetBool(
                "display.changestats.visible",
                config.IsChangeStatsPanelVisible);

            defaultSection.SetFloat(
                "display.properties.zoom",
                config.ZoomLevel);

            defaultSection.SetBool(
                "display.properties.legend",
                config.IsLegendVisible);

            // Each list view has its own filter group, and each filter is stored as the string
            // from its type's Serialize. A view only gets keys for the filters it has: the
            // attributes and code reviews views store no branch filter, and the shelves view
            // stores no date filter.
            defaultSection.SetString(
                "filter.branchesview.date",
                DateFilter.Serialize(config.BranchesViewFilters.DateFilter));

            defaultSection.SetString(
                "filter.branchesview.branch",
                BranchFilter.Serialize(config.BranchesViewFilters.BranchFilter));
            defaultSection.SetString(
                "filter.branchesview.user",
                UserFilter.Serialize(config.BranchesViewFilters.UserFilter));

            defaultSection.SetString(
                "filter.changesetsview.date",
                DateFilter.Serialize(config.ChangesetsViewFilters.DateFilter));
            defaultSection.SetString(
                "filter.changesetsview.branch",
                BranchFilter.Serialize(config.ChangesetsViewFilters.BranchFilter));
            defaultSection.SetString(
                "filter.changesetsview.user",
                UserFilter.Serialize(config.ChangesetsViewFilters.UserFilter));

            defaultSection.SetString(
                "filter.labelsview.date",
                DateFilter.Serialize(config.LabelsViewFilters.DateFilter));
            defaultSection.SetString(
                "filter.labelsview.branch",
                BranchFilter.Serialize(config.LabelsViewFilters.BranchFilter));
            defaultSection.SetString(
                "filter.labelsview.user",
                UserFilter.Serialize(config.LabelsViewFilters.UserFilter));

            defaultSection.SetString(
                "filter.attributesview.date",
                DateFilter.Serialize(config.AttributesViewFilters.DateFilter));
            defaultSection.SetString(
                "filter.attributesview.user",
                UserFilter.Serialize(config.AttributesViewFilters.UserFilter));

            defaultSection.SetString(
                "filter.codereviewsview.date",
                DateFilter.Serialize(config.CodeReviewsViewFilters.DateFilter));
            defaultSection.SetString(
                "filter.codereviewsview.user",
                UserFilter.Serialize(config.CodeReviewsViewFilters.UserFilter));
            // The code review status filters are enums cast to byte and then stored with SetInt,
            // so the stored number is the enum value taken as a byte.
            defaultSection.SetInt(
                "filter.codereviewsview.status",
                (byte)config.CodeReviewsViewFilters.StatusFilter);
            defaultSection.SetString(
                "filter.codereviewsview.reviewer",
                UserFilter.Serialize(config.CodeReviewsViewFilters.ReviewerFilter));
            defaultSection.SetInt(
                "filter.codereviewsview.reviewersstatus",
                (byte)config.CodeReviewsViewFilters.ReviewersStatusFilter);
            defaultSection.SetInt(
                "filter.codereviewsview.mergerequeststatus",
                (byte)config.CodeReviewsViewFilters.MergeRequestStatusFilter);


            defaultSection.SetString(
                "filter.shelvesview.branch",
                BranchFilter.Serialize(config.ShelvesViewFilters.BranchFilter));

            defaultSection.SetString(
                "filter.shelvesview.user",
                UserFilter.Serialize(config.ShelvesViewFilters.UserFilter));

            // The saved filter lists live in separate sections, each with its own count key, so
            // their indexed keys cannot collide with the Default section's keys.
            ConfigurationSection datesSection =
                configFile.GetSection("DateFilters");

            WriteDateFilters(datesSection, config.DateFilters);

            ConfigurationSection usersSection =
                configFile.GetSection("UserFilters");

            WriteUserFilters(usersSection, config.UserFilters);

            ConfigurationSection branchSection =
                configFile.GetSection("BranchFilters");

            WriteBranchFilters(branchSection, config.BranchFilters);

            // Saving happens only here, after every section is filled, so an exception thrown
            // earlier in Write means this call never reaches Save.
            configFile.Save();
        }

        /// <summary>
        /// Writes the branch explorer's display switches under display.options.* keys. Flags go
        /// through SetBool and the branch level as an int. The date, user and branch filters are
        /// stored as serialized strings, and the layout and changeset colour modes as numeric enum
        /// values.
        /// </summary>
        static void WriteDisplayOptions(
            ConfigurationSection configSection,
            DisplayOptions displayOptions)
        {
            configSection.SetInt(
                "display.options.branch_level_filter",
                displayOptions.BranchLevel);

            configSection.SetBool(
                "display.options.draw_branches",
                displayOptions.DisplayBranches);

            configSection.SetBool(
                "display.options.full_branch_names",
                displayOptions.DisplayFullBranchNames);

            configSection.SetBool(
                "display.options.draw_merge_links",
                displayOptions.DisplayMergeLinks);

            configSection.SetBool(
                "display.options.draw_crossbranch_changeset_links",
                displayOptions.DisplayCrossBranchChangesetLinks);

            configSection.SetBool(
                "display.options.draw_labels",
                displayOptions.DisplayLabels);

            configSection.SetBool(
                "display.options.draw_taskinfo",
                displayOptions.DisplayTaskInfoOnBranches);

            configSection.SetBool(
                "display.options.draw_changeset_comments",
                displayOptions.DisplayChangesetComments);

            configSection.SetBool(
                "display.options.draw_changeset_numbers",
                displayOptions.DisplayChangesetNumbers);

            configSection.SetBool(
                "display.options.draw_only_relevant_changesets",
                displayOptions.DisplayOnlyRelevantChangesets);

            configSection.SetBool(
                "display.options.draw_only_pending_to_merge_branches",
                displayOptions.DisplayOnlyPendingToMergeBranches);

            configSection.SetBool(
                "display.options.draw_related_branches",
                displayOptions.ShowRelatedBranches);

            configSection.SetBool(
                "display.options.show_hidden_branches",
                displayOptions.ShowHiddenBranches);

            configSection.SetString(
                "display.options.datefilter",
                DateFilter.Serialize(displayOptions.DateFilter));
            configSection.SetString(
                "display.options.userfilter",
                UserFilter.Serialize(displayOptions.UserFilter));
            configSection.SetString(
                "display.options.branchfilter",
                BranchFilter.Serialize(displayOptions.BranchFilter));

            // Stored as the enum's integer value, so renumbering or reordering the enum members
            // would change what previously saved numbers mean when they are read back.
            configSection.SetInt(
                "display.options.layout_mode",
                (int)displayOptions.LayoutMode);

            configSection.SetInt(
                "display.options.changeset_color",
                (int)displayOptions.ChangesetColorMode);

            configSection.SetBool(
                "display.options.display_user_avatar",
                displayOptions.DisplayUserAvatar);

            configSection.SetBool(
                "display.options.dag_mergelinks",
                displayOptions.DisplayDAGMergeLinks);

            configSection.SetBool(
                "display.options.show_parent_to_child_arrows",
                displayOptions.ShowParentToChildArrows);

            configSection.SetBool(
                "display.options.show_excluded_replication_sources",
                displayOptions.ShowExcludedReplicationSources);
        }

        /// <summary>
        /// Stores the number of rules first, then each rule under a key prefix built from its list
        /// position. Rule i therefore lands under filters.conditional.rule{i}., for i from 0 to
        /// Count-1. An empty list writes only a count of 0.
        /// </summary>
        static void WriteRules(
            ConfigurationSection configSection,
            List<Rule> rules)
        {
            configSection.SetInt(
                "filters.conditional.numrules",
                rules.Count);

            for (int i = 0; i < rules.Count; i++)
                WriteRule(configSection, rules[i], i);
        }

        static void WriteRule(
            ConfigurationSection configSection,
            Rule rule,
            int index)
        {
            // Example: index 2 gives the prefix "filters.conditional.rule2.", so the enabled flag
            // is stored under "filters.conditional.rule2.enabled". The trailing dot in the prefix
            // is why the suffixes below have none.
            string baseConfig = string.Format(
                "filters.conditional.rule{0}.", index);

            configSection.SetBool(
                baseConfig + "enabled",
                rule.Enabled);

            // The rule type is stored as a fixed text token from GetConfigFromRuleType, not as the
            // enum number.
            configSection.SetString(
                baseConfig + "type",
                GetConfigFromRuleType(rule.RuleType));

            configSection.SetString(
                baseConfig + "description",
                rule.Description);

            WriteCondition(configSection, baseConfig, rule);

            configSection.SetString(
                baseConfig + "color",
                GetConfigFromColor(rule.Color));

            configSection.SetString(
                baseConfig + "related.branches",
                GetConfigFromRelatedBranchFlags(rule.Options));
        }

        /// <summary>
        /// Chooses the key for the rule's query text. Any rule type other than ConditionalFormat
        /// always uses branches_query. A conditional format rule picks its key from FormatTarget
        /// through GetHeaderForFormattedObject. Example: a conditional format rule at index 0 that
        /// targets labels stores its condition under "filters.conditional.rule0.labels_query".
        /// </summary>
        static void WriteCondition(
            ConfigurationSection configSection,
            string baseConfig,
            Rule rule)
        {
            if (rule.RuleType != Rule.Type.ConditionalFormat)
            {
                configSection.SetString(
                    baseConfig + "branches_query",
                    rule.Condition);
                return;
            }

            configSection.SetString(
                GetHeaderForFormattedObject(baseConfig, rule.FormatTarget),
                rule.Condition);
        }

        /// <summary>
        /// Uses the same count-then-indexed layout as the rules, with each filter stored as one
        /// serialized string under a ".data" key.
        /// </summary>
        static void WriteDateFilters(
            ConfigurationSection configSection,
            List<DateFilter> filters)
        {
            configSection.SetInt(
                "filters.date.numfilters",
                filters.Count);

            for (int i = 0; i < filters.Count; i++)
                WriteDateFilter(configSection, filters[i], i);
        }

        static void WriteDateFilter(
            ConfigurationSection configSection,
            DateFilter filter,
            int index)
        {
            // Example: index 3 yields the key "filters.date.filter3.data".
            string baseConfig = string.Format(
                "filters.date.filter{0}.data", index);

            configSection.SetString(baseConfig,
                DateFilter.Serialize(filter)
            );
        }

        /// <summary>
        /// Same layout as the date filters, under the filters.user prefix in the UserFilters
        /// section.
        /// </summary>
        static void WriteUserFilters(
            ConfigurationSection configSection,
            List<UserFilter> filters)
        {
            configSection.SetInt(
                "filters.user.numfilters",
                filters.Count);

            for (int i = 0; i < filters.Count; i++)
                WriteUserFilter(configSection, filters[i], i);
        }

        static void WriteUserFilter(
            ConfigurationSection configSection,
            UserFilter filter,
            int index)
        {
            string baseConfig = string.Format(
                "filters.user.filter{0}.data", index);

            configSection.SetString(baseConfig,
                UserFilter.Serialize(filter)
            );
        }

        /// <summary>
        /// Same layout again, under the filters.branch prefix in the BranchFilters section.
        /// </summary>
        static void WriteBranchFilters(
            ConfigurationSection configSection,
            List<BranchFilter> filters)
        {
            configSection.SetInt(
                "filters.branch.numfilters",
                filters.Count);

            for (int i = 0; i < filters.Count; i++)
                WriteBranchFilter(configSection, filters[i], i);
        }

        static void WriteBranchFilter(
            ConfigurationSection configSection,
            BranchFilter filter,
            int index)
        {
            string baseConfig = string.Format(
                "filters.branch.filter{0}.data", index);

            configSection.SetString(baseConfig,
                BranchFilter.Serialize(filter));
        }

        /// <summary>
        /// Changeset and Label targets get their own query keys. Every other value falls back to
        /// branches_query, the same key that non-conditional rules use.
        /// </summary>
        static string GetHeaderForFormattedObject(
            string baseConfig,
            Rule.FormattedObject formattedObject)
        {
            switch (formattedObject)
            {
                case Rule.FormattedObject.Changeset:
                    return baseConfig + "changesets_query";
                case Rule.FormattedObject.Label:
                    return baseConfig + "labels_query";
                default:
                    return baseConfig + "branches_query";
            }
        }

        /// <summary>
        /// Converts a rule type to its stored token. A type not listed here is stored as an empty
        /// string.
        /// </summary>
        static string GetConfigFromRuleType(Rule.Type type)
        {
            switch (type)
            {
                case Rule.Type.NonIntegrated:
                    return "non_integrated_branches";
                case Rule.Type.ConditionalFormat:
                    return "simple_query";
                case Rule.Type.CurrentBranchFormat:
                    return "current_selector_branch";
                case Rule.Type.ExclusionRule:
                    return "exclusion_rule";
                case Rule.Type.InclusionRule:
                    return "inclusion_rule";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Stores a colour as three comma-separated channel values, each multiplied by 255 and not
        /// rounded. For example, R=1, G=0.5, B=0 gives "255,127.5,0". A null colour is stored as an
        /// empty string.
        /// </summary>
        static string GetConfigFromColor(ColorRGB color)
        {
            if (color == null)
                return string.Empty;

            // InvariantCulture keeps the decimal separator a dot in every locale. A comma-decimal
            // culture would otherwise produce text such as "127,5", which could not be told apart
            // from the channel separators.
            string scaledRed = (color.R * 255f).ToString(CultureInfo.InvariantCulture);
            string scaledGreen = (color.G * 255f).ToString(CultureInfo.InvariantCulture);
            string scaledBlue = (color.B * 255f).ToString(CultureInfo.InvariantCulture);

            return string.Format("{0},{1},{2}", scaledRed, scaledGreen, scaledBlue);
        }

        /// <summary>
        /// Stores the flags as the enum's ToString text, that is, member names rather than the
        /// numeric value.
        /// </summary>
        static string GetConfigFromRelatedBranchFlags(RelatedBranchFlags options)
        {
            return options.ToString();
        }
    }
}
