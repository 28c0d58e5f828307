/*
 * Builds an in-memory workspace UI configuration from a parsed configuration file. Read takes
 * panel, zoom, display, rule and per-view filter settings from the "Default" section, then fills
 * the saved date, user and branch filter lists from their own sections. Scalar settings fall back
 * to hard-coded defaults when absent. Bad colors and related-branch flags are logged, and an
 * unreadable since-time type is ignored, without stopping the read. Repeated entries such as rules
 * and saved filters are stored as a count key plus indexed keys, read from 0 to the count minus
 * one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.BranchExplorer.Layout;
using Codice.Client.BaseCommands.LayoutFilters;
using LayoutFilters = Codice.Client.BaseCommands.LayoutFilters;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;
using CodiceApp;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class WorkspaceUIConfigurationReader
    {
        /// <summary>
        /// currentUser is used only to build the default shelves user filter, and it may be null.
        /// </summary>
        public static WorkspaceUIConfiguration Read(ConfigurationFile configFile, SEID currentUser)
        {
            WorkspaceUIConfiguration result = new WorkspaceUIConfiguration();

            ConfigurationSection configSection = configFile.GetSection(
                "Default");

            // Display options and rules come from the same "Default" section that holds the panel
            // and view-filter keys.
            result.DisplayOptions = ReadDisplayOptions(configSection);

            result.Rules = ReadRules(configSection);

            result.IsOptionsPanelVisible = configSection.GetBool(
                "display.optionspanel.visible",
                false);
            result.VisibleOptionsTabIndex = configSection.GetInt(
                "display.optionspanel.visibletabindex",
                0);
            result.IsNavigatorPanelVisible = configSection.GetBool(
                "display.navigator.visible",
                false);
            result.IsChangeStatsPanelVisible = configSection.GetBool(
                "display.changestats.visible",
                false);

            // When no zoom is stored, DEFAULT_ZOOM (0.9) is used.
            result.ZoomLevel = configSection.GetFloat(
                "display.properties.zoom",
                DEFAULT_ZOOM);

            result.IsLegendVisible = configSection.GetBool(
                "display.properties.legend",
                false);

            // Each view keeps its own date, branch and user filter, stored as strings under
            // "filter.<view>.<kind>" keys and rebuilt with the matching Deserialize.
            result.BranchesViewFilters = new DisplayFilters
            {
                DateFilter = LayoutFilters.DateFilter.Deserialize(
                    configSection.GetString("filter.branchesview.date")),
                BranchFilter = LayoutFilters.BranchFilter.Deserialize(
                    configSection.GetString("filter.branchesview.branch")),
                UserFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.branchesview.user"))
            };

            result.ChangesetsViewFilters = new DisplayFilters
            {
                DateFilter = LayoutFilters.DateFilter.Deserialize(
                    configSection.GetString("filter.changesetsview.date")),
                BranchFilter = LayoutFilters.BranchFilter.Deserialize(
                    configSection.GetString("filter.changesetsview.branch")),
                UserFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.changesetsview.user"))
            };

            result.LabelsViewFilters = new DisplayFilters
            {
                DateFilter = LayoutFilters.DateFilter.Deserialize(
                    configSection.GetString("filter.labelsview.date")),
                BranchFilter = LayoutFilters.BranchFilter.Deserialize(
                    configSection.GetString("filter.labelsview.branch")),
                UserFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.labelsview.user")),
            };

            // The attributes view has no stored branch filter, so its BranchFilter is left null.
            result.AttributesViewFilters = new DisplayFilters
            {
                DateFilter = LayoutFilters.DateFilter.Deserialize(
                    configSection.GetString("filter.attributesview.date")),
                BranchFilter = null,
                UserFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.attributesview.user"))
            };

            // Status values are stored as integers and cast straight to their enums. When absent,
            // the review and reviewer status default to All and the merge request status to its
            // Default member.
            result.CodeReviewsViewFilters = new CodeReviewFilters
            {
                DateFilter = LayoutFilters.DateFilter.Deserialize(
                    configSection.GetString("filter.codereviewsview.date")),
                UserFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.codereviewsview.user")),
                StatusFilter = (CodeReviewStatus)configSection.GetInt(
                    "filter.codereviewsview.status",
                    (byte)CodeReviewStatus.All),
                ReviewerFilter = LayoutFilters.UserFilter.Deserialize(
                    configSection.GetString("filter.codereviewsview.reviewer")),
                ReviewersStatusFilter = (CodeReviewStatus)configSection.GetInt(
                    "filter.codereviewsview.reviewersstatus",
                    (byte)CodeReviewStatus.All),
                MergeRequestStatusFilter = (MergeRequestStatusFilter)configSection.GetInt(
                    "filter.codereviewsview.mergerequeststatus",
                    (byte)MergeRequestStatusFilter.Default),
            };


            // Only a null string brings in the default. Any stored value, even an empty one, is
            // deserialized as it is. With no current user, a null value also goes to Deserialize.
            string userFilterSerialized = configSection.GetString(
                "filter.shelvesview.user");
            //when no user filter is stored, default to a "filter by me"
            result.ShelvesViewFilters = new DisplayFilters
            {
                BranchFilter = LayoutFilters.BranchFilter.Deserialize(
                    configSection.GetString("filter.shelvesview.branch")),

                UserFilter = userFilterSerialized == null && currentUser != null ?
                    new UserFilter(new List<SEID> { currentUser },
                        PlasticLocalization.GetString(PlasticLocalization.Name.FilterByMeButton))
                    :
                    LayoutFilters.UserFilter.Deserialize(
                        userFilterSerialized),
            };

            // The saved filter lists live in separate sections, and each section holds its own
            // count and indexed entries.
            ConfigurationSection configSectionDateFilters = configFile.GetSection(
                "DateFilters");
            result.DateFilters = ReadDateFilters(configSectionDateFilters);

            ConfigurationSection configSectionUserFilters = configFile.GetSection(
                "UserFilters");
            result.UserFilters = ReadUserFilters(configSectionUserFilters);

            ConfigurationSection configSectionBranchFilters = configFile.GetSection(
                "BranchFilters");
            result.BranchFilters = ReadBranchFilters(configSectionBranchFilters);

            return result;
        }

        /// <summary>
        /// Most drawing options default to shown: branches, full names, merge links, cross-branch
        /// links, labels, comments, numbers and avatars. The remaining options default to hidden.
        /// </summary>
        static DisplayOptions ReadDisplayOptions(ConfigurationSection section)
        {
            var result = new DisplayOptions();

            // -1 is used when no branch level is stored.
            result.BranchLevel = section.GetInt(
                "display.options.branch_level_filter",
                -1);
            result.DisplayBranches = section.GetBool(
                "display.options.draw_branches",
                true);
            result.DisplayFullBranchNames = section.GetBool(
                "display.options.full_branch_names",
                true);
            result.DisplayMergeLinks = section.GetBool(
                "display.options.draw_merge_links",
                true);
            result.DisplayCrossBranchChangesetLinks = section.GetBool(
                "display.options.draw_crossbranch_changeset_links",
                true);
            result.DisplayLabels = section.GetBool(
                "display.options.draw_labels",
                true);
            result.DisplayTaskInfoOnBranches = section.GetBool(
                "display.options.draw_taskinfo",
                false);
            result.DisplayChangesetComments = section.GetBool(
                "display.options.draw_changeset_comments",
                true);
            result.DisplayChangesetNumbers = section.GetBool(
                "display.options.draw_changeset_numbers",
                true);
            result.DisplayOnlyRelevantChangesets = section.GetBool(
                "display.options.draw_only_relevant_changesets",
                false);
            result.DisplayOnlyPendingToMergeBranches = section.GetBool(
                "display.options.draw_only_pending_to_merge_branches",
                false);
            result.ShowRelatedBranches = section.GetBool(
                "display.options.draw_related_branches",
                false);
            result.ShowHiddenBranches = section.GetBool(
                "display.options.show_hidden_branches",
                false);

            result.DateFilter = LayoutFilters.DateFilter.Deserialize(
                section.GetString("display.options.datefilter"));

            // Runs after the date filter is read and fills separate legacy properties, so both
            // forms can sit side by side in the result.
            ReadLegacyDateFilterDisplayOptions(result, section);

            result.UserFilter = LayoutFilters.UserFilter.Deserialize(
                section.GetString("display.options.userfilter"));
            result.BranchFilter = LayoutFilters.BranchFilter.Deserialize(
                section.GetString("display.options.branchfilter"));
            // Absent layout and color modes default to Vertical and ByType; stored integers are
            // cast directly to the enums.
            result.LayoutMode = (LayoutMode)section.GetInt(
                "display.options.layout_mode",
                (int)LayoutMode.Vertical);
            result.ChangesetColorMode = (ChangesetColorMode)section.GetInt(
                "display.options.changeset_color",
                (int)ChangesetColorMode.ByType);
            result.DisplayUserAvatar = section.GetBool(
                "display.options.display_user_avatar",
                true);
            result.DisplayDAGMergeLinks = section.GetBool(
                "display.options.dag_mergelinks",
                false);
            result.ShowParentToChildArrows = section.GetBool(
                "display.options.show_parent_to_child_arrows",
                false);
            result.ShowExcludedReplicationSources = section.GetBool(
                "display.options.show_excluded_replication_sources",
                false);

            return result;
        }

        /// <summary>
        /// Each legacy value is assigned only when present, so otherwise DisplayOptions keeps its
        /// own defaults. For example, a missing or false end-date setting leaves EndDateEnabled
        /// untouched rather than forcing it to false.
        /// </summary>
        static void ReadLegacyDateFilterDisplayOptions(
            DisplayOptions result,
            ConfigurationSection section)
        {
            // The since-time type is read only when a start date key exists at all.
            SinceTimeType? sinceTimeType = GetSinceTimeType(section);
            if (sinceTimeType != null)
                result.SinceTimeType = sinceTimeType.Value;

            string dateFilterName = section.GetString(
                "display.options.datefiltername");
            // default(string) is null, so any stored value, even an empty one, replaces the name.
            if (dateFilterName != default(string))
                result.DateFilterName = dateFilterName;

            DateTime? startDate = GetDateTime(
                "display.options.start_date",
                section);
            if (startDate != null)
                result.StartDate = startDate.Value;

            DateTime? endDate = GetDateTime(
                "display.options.end_date",
                section);
            if (endDate != null)
                result.EndDate = endDate.Value;

            bool endDateEnabled = section.GetBool(
                "display.options.end_date_enablement",
                false);
            if (endDateEnabled)
                result.EndDateEnabled = true;
        }

        /// <summary>
        /// Reads a tick count as a local-time DateTime. Both -1 (absent) and 0 (the ticks of
        /// DateTime.MinValue) mean no date, so a stored 0 yields null rather than the year 1.
        /// </summary>
        static DateTime? GetDateTime(
            string propertyName,
            ConfigurationSection section)
        {
            long rawDate = section.GetLong(propertyName, -1L);
            if (rawDate == -1 || rawDate == DateTime.MinValue.Ticks)
                return null;

            var date = new DateTime(rawDate, DateTimeKind.Local);

            return date;
        }

        /// <summary>
        /// Uses long.MinValue to mark absence, so a start date stored as -1 or 0 still counts as
        /// present here, even though GetDateTime ignores it.
        /// </summary>
        static SinceTimeType? GetSinceTimeType(ConfigurationSection configSection)
        {
            long dateTicks = configSection.GetLong(
                "display.options.start_date",
                long.MinValue);

            if (dateTicks == long.MinValue)
                return null;

            return ParseSinceTimeType(configSection.GetString(
                "display.options.timesince"));
        }

        /// <summary>
        /// Enum.Parse with this overload is case-sensitive and throws on null or unknown names. Any
        /// such failure gives null, which leaves SinceTimeType unchanged.
        /// </summary>
        static SinceTimeType? ParseSinceTimeType(string str)
        {
            try
            {
                return (SinceTimeType)Enum.Parse(typeof(SinceTimeType), str);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The count key sets the list size, and rule i is read from "filters.conditional.rule{i}."
        /// keys. A count of 3 reads rule0, rule1 and rule2, and a missing count gives an empty
        /// list.
        /// </summary>
        static List<Rule> ReadRules(ConfigurationSection configSection)
        {
            int rulesSize = configSection.GetInt(
                "filters.conditional.numrules",
                0);

            var result = new List<Rule>(rulesSize);

            for (int i = 0; i < rulesSize; i++)
                result.Add(ReadRule(configSection, i));

            return result;
        }

        static Rule ReadRule(ConfigurationSection configSection, int index)
        {
            string baseConfig = string.Format(
                "filters.conditional.rule{0}.",
                index);

            Rule result = new Rule();

            // A rule is enabled unless it is stored as false.
            result.Enabled = configSection.GetBool(baseConfig + "enabled", true);

            result.RuleType = GetRuleTypeFromConfig(configSection.GetString(baseConfig + "type"));
            result.Description = configSection.GetString(baseConfig + "description");

            // Only conditional-format rules can target changesets or labels; every other type uses
            // the branch query and formats branches.
            if (result.RuleType == Rule.Type.ConditionalFormat)
            {
                result.Condition = GetCondition(
                    configSection, baseConfig, out result.FormatTarget);
            }
            else
            {
                result.Condition = configSection.GetString(baseConfig + "branches_query");
                result.FormatTarget = Rule.FormattedObject.Branch;
            }

            result.Color = GetColorFromConfig(configSection.GetString(baseConfig + "color"));
            result.Options = GetRelatedBranchFlagsFromConfig(
                configSection.GetString(baseConfig + "related.branches"));

            return result;
        }

        /// <summary>
        /// The query keys are checked in a fixed order: branches, then changesets, then labels. The
        /// first non-empty one sets both the condition and the target. If none is set, the
        /// condition is empty and the target falls back to Branch.
        /// </summary>
        static string GetCondition(
            ConfigurationSection configSection,
            string baseConfig,
            out Rule.FormattedObject formattedObject)
        {
            string branchCondition = configSection.GetString(baseConfig + "branches_query");
            if (!string.IsNullOrEmpty(branchCondition))
            {
                formattedObject = Rule.FormattedObject.Branch;
                return branchCondition;
            }

            string changesetCondition = configSection.GetString(baseConfig + "changesets_query");
            if (!string.IsNullOrEmpty(changesetCondition))
            {
                formattedObject = Rule.FormattedObject.Changeset;
                return changesetCondition;
            }

            string labelCondition = configSection.GetString(baseConfig + "labels_query");
            if (!string.IsNullOrEmpty(labelCondition))
            {
                formattedObject = Rule.FormattedObject.Label;
                return labelCondition;
            }

            formattedObject = Rule.FormattedObject.Branch;
            return string.Empty;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; an empty, null or unknown type maps to None.
        /// </summary>
        static Rule.Type GetRuleTypeFromConfig(string ruleType)
        {
            if (string.IsNullOrEmpty(ruleType))
                return Rule.Type.None;

            switch (ruleType)
            {
                case "non_integrated_branches":
                    return Rule.Type.NonIntegrated;
                case "simple_query":
                    return Rule.Type.ConditionalFormat;
                case "current_selector_branch":
                    return Rule.Type.CurrentBranchFormat;
                case "exclusion_rule":
                    return Rule.Type.ExclusionRule;
                case "inclusion_rule":
                    return Rule.Type.InclusionRule;
            }

            return Rule.Type.None;
        }

        /// <summary>
        /// Saved date filters are stored as "filters.date.filter{i}.data" strings, for i from 0 to
        /// the count minus one, and each is passed to DateFilter.Deserialize. The user and branch
        /// lists below use the same scheme.
        /// </summary>
        static List<DateFilter> ReadDateFilters(ConfigurationSection configSection)
        {
            int filtersSize = configSection.GetInt(
                "filters.date.numfilters",
                0);

            var result = new List<DateFilter>(filtersSize);

            for (int i = 0; i < filtersSize; i++)
                result.Add(ReadDateFilter(configSection, i));

            return result;
        }

        static DateFilter ReadDateFilter(ConfigurationSection configSection, int index)
        {
            string baseConfig = string.Format(
                "filters.date.filter{0}.data",
                index);

            string dataString = configSection.GetString(baseConfig);

            return LayoutFilters.DateFilter.Deserialize(dataString);
        }

        static List<UserFilter> ReadUserFilters(ConfigurationSection configSection)
        {
            int filtersSize = configSection.GetInt(
                "filters.user.numfilters",
                0);

            var result = new List<UserFilter>(filtersSize);

            for (int i = 0; i < filtersSize; i++)
                result.Add(ReadUserFilter(configSection, i));

            return result;
        }

        static UserFilter ReadUserFilter(ConfigurationSection configSection, int index)
        {
            string baseConfig = string.Format(
                "filters.user.filter{0}.data",
                index);

            string dataString = configSection.GetString(baseConfig);

            return LayoutFilters.UserFilter.Deserialize(dataString);
        }

        static List<BranchFilter> ReadBranchFilters(ConfigurationSection configSection)
        {
            int filtersSize = configSection.GetInt(
                "filters.branch.numfilters",
                0);

            var result = new List<BranchFilter>(filtersSize);

            for (int i = 0; i < filtersSize; i++)
                result.Add(ReadBranchFilter(configSection, i));

            return result;
        }

        static BranchFilter ReadBranchFilter(ConfigurationSection configSection, int index)
        {
            string baseConfig = string.Format(
                "filters.branch.filter{0}.data",
                index);

            string dataString = configSection.GetString(baseConfig);

            return LayoutFilters.BranchFilter.Deserialize(dataString);
        }

        /// <summary>
        /// Expects "r,g,b" with invariant-culture decimals, so "0.5" parses the same under any
        /// locale. Parts after the third are ignored. Fewer than three parts gives null, and so
        /// does a parse failure, which is also logged as a warning.
        /// </summary>
        static ColorRGB GetColorFromConfig(string textColor)
        {
            if (string.IsNullOrEmpty(textColor))
                return null;

            string[] colorParts = textColor.Split(',');

            if (colorParts.Length < 3)
                return null;

            try
            {
                float r = float.Parse(colorParts[0],
                    CultureInfo.InvariantCulture.NumberFormat);
                float g = float.Parse(colorParts[1],
                    CultureInfo.InvariantCulture.NumberFormat);
                float b = float.Parse(colorParts[2],
                    CultureInfo.InvariantCulture.NumberFormat);

                return GetColorRGBFromUndeterminedColorRange(r, g, b);
            }
            catch (Exception e)
            {
                mLog.WarnFormat("Error when parsing the color {0}: {1}",
                    textColor,
                    e.Message);
                return null;
            }
        }

        /// <summary>
        /// Components are read on a 0..1 scale unless any of them exceeds 1, in which case all
        /// three are scaled down from 0..255. For example, "255,128,0" becomes 1, about 0.502 and
        /// 0, while "0.5,0.5,0.5" stays as it is. So "1,0,0" is read on the 0..1 scale. Alpha is
        /// always 1.
        /// </summary>
        static ColorRGB GetColorRGBFromUndeterminedColorRange(float r, float g, float b)
        {
            if (r > 1 || g > 1 || b > 1)
            {
                return new ColorRGB(r / 255, g / 255, b / 255, 1);
            }

            return new ColorRGB(r, g, b, 1);
        }

        /// <summary>
        /// An empty value means None. A parse failure is logged as an error and also gives None, so
        /// a bad flag string never stops the read.
        /// </summary>
        static RelatedBranchFlags GetRelatedBranchFlagsFromConfig(string options)
        {
            if (string.IsNullOrEmpty(options))
                return RelatedBranchFlags.None;

            try
            {
                return (RelatedBranchFlags)Enum.Parse(typeof(RelatedBranchFlags),
                    options);
            }
            catch (Exception e)
            {
                mLog.ErrorFormat("Error when parsing the related branch flags {0}: {1}",
                    options,
                    e.Message);

                return RelatedBranchFlags.None;
            }
        }

        static ILog mLog = LogManager.GetLogger("WorkspaceUIConfiguration");

        const float DEFAULT_ZOOM = 0.9f;
    }
}
