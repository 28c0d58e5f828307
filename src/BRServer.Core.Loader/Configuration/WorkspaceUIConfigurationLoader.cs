/*
 * Builds the workspace UI configuration by reading a per-workspace local file and an optional
 * global file, both parsed for the current user, and then merging the two. Load resolves the user,
 * reads the local file, reads the global file and hands both to MergeConfiguration, in that order.
 * In the merge, global rules and filters form the base. Local entries that match a global one
 * either adjust it (rules) or are dropped (filters), and the rest are appended after the global
 * entries. All other settings, such as panel visibility, zoom and per-view filters, come from the
 * local configuration alone.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class WorkspaceUIConfigurationLoader
    {
        internal static WorkspaceUIConfiguration Load(
            IGlobalConfig globalConfig,
            IWorkspaceTreeHandler treeHandler,
            WorkspaceInfo wkInfo)
        {
            // The user can be null when the workspace has no repository spec or the user cannot be
            // resolved; that null is passed on to both reads unchanged.
            SEID currentUser = GetCurrentUser(wkInfo);
            WorkspaceUIConfiguration localConfig = GetLocalWorkspaceUIConfiguration(wkInfo, currentUser);
            WorkspaceUIConfiguration globalConfig_ = GetGlobalWorkspaceUIConfiguration(globalConfig, treeHandler, wkInfo, currentUser);
            return MergeConfiguration(localConfig, globalConfig_);
        }

        static WorkspaceUIConfiguration GetLocalWorkspaceUIConfiguration(
            WorkspaceInfo wkInfo, SEID currentUser)
        {
            string localWorkspaceUIConfigFilePath =
                WorkspaceUIConfigurationPath.GetLocalWorkspaceUIConfigFilePath(wkInfo);
            ConfigurationFile localWorkspaceUIConfig =
                new ConfigurationFile(localWorkspaceUIConfigFilePath);
            // When the local file is missing, the unloaded ConfigurationFile is still handed to
            // the reader, so this method returns whatever the reader builds from an empty file
            // rather than null.
            if (File.Exists(localWorkspaceUIConfigFilePath))
                localWorkspaceUIConfig.Load();
            return WorkspaceUIConfigurationReader.Read(localWorkspaceUIConfig, currentUser);
        }

        static WorkspaceUIConfiguration GetGlobalWorkspaceUIConfiguration(
            IGlobalConfig globalConfig,
            IWorkspaceTreeHandler treeHandler,
            WorkspaceInfo wkInfo,
            SEID currentUser)
        {
            string globalWorkspaceUIConfigFilePath =
                WorkspaceUIConfigurationPath.GetGlobalWorkspaceUIConfigFilePath(globalConfig, treeHandler, wkInfo);
            // A null or empty path means there is no global configuration; returning null makes
            // MergeConfiguration give back the local configuration as is.
            if (string.IsNullOrEmpty(globalWorkspaceUIConfigFilePath))
                return null;
            ConfigurationFile globalWorkspaceUIConfig =
                new ConfigurationFile(globalWorkspaceUIConfigFilePath);
            // Unlike the local file, there is no existence check here: Load is called on whatever
            // non-empty path was returned.
            globalWorkspaceUIConfig.Load();
            return WorkspaceUIConfigurationReader.Read(globalWorkspaceUIConfig, currentUser);
        }

        /// <summary>
        /// With a null global configuration it returns the same local instance, not a copy.
        /// Otherwise it builds a new object, and localConfig must then be non-null because its
        /// members are read directly. Only Rules and the three filter lists are merged; every other
        /// member is taken from local.
        /// </summary>
        public static WorkspaceUIConfiguration MergeConfiguration(
            WorkspaceUIConfiguration localConfig,
            WorkspaceUIConfiguration globalConfig)
        {
            if (globalConfig == null)
            {
                mLog.DebugFormat("Found empty global BranchExplorer configuration while merging, returning local one");
                return localConfig;
            }

            WorkspaceUIConfiguration result = new WorkspaceUIConfiguration();
            // no need to merge these settings, just use the local ones...
            result.DisplayOptions = localConfig.DisplayOptions;
            result.Rules = MergeRules(localConfig.Rules, globalConfig.Rules);
            result.IsOptionsPanelVisible = localConfig.IsOptionsPanelVisible;
            result.VisibleOptionsTabIndex = localConfig.VisibleOptionsTabIndex;
            result.IsNavigatorPanelVisible = localConfig.IsNavigatorPanelVisible;
            result.IsChangeStatsPanelVisible = localConfig.IsChangeStatsPanelVisible;
            result.ZoomLevel = localConfig.ZoomLevel;
            result.IsLegendVisible = localConfig.IsLegendVisible;
            result.DateFilters = MergeDateFilters(localConfig.DateFilters, globalConfig.DateFilters);
            result.UserFilters = MergeUserFilters(localConfig.UserFilters, globalConfig.UserFilters);
            result.BranchFilters = MergeBranchFilters(localConfig.BranchFilters, globalConfig.BranchFilters);
            result.BranchesViewFilters = localConfig.BranchesViewFilters;
            result.ChangesetsViewFilters = localConfig.ChangesetsViewFilters;
            result.LabelsViewFilters = localConfig.LabelsViewFilters;
            result.AttributesViewFilters = localConfig.AttributesViewFilters;
            result.CodeReviewsViewFilters = localConfig.CodeReviewsViewFilters;
            result.ShelvesViewFilters = localConfig.ShelvesViewFilters;
            return result;
        }

        /// <summary>
        /// Global rules come first, in their own order. Each local rule is matched against the
        /// result with RuleEquals; on the first match that entry is replaced by MergeRule and the
        /// local rule is dropped from the leftovers. Unmatched local rules are appended at the end.
        /// Example: global [A, B] and local [A2, C], where A2 matches A, give [merge(A2, A), B, C].
        /// Both lists must be non-null, since AddRange throws on null.
        /// </summary>
        static List<Rule> MergeRules(List<Rule> localRules, List<Rule> globalRules)
        {
            List<Rule> result = new List<Rule>();
            result.AddRange(globalRules);

            List<Rule> userConfigs = new List<Rule>();
            userConfigs.AddRange(localRules);

            for (int i = 0; i < localRules.Count; i++)
            {
                // The scan runs over result, which may already hold merged entries; these keep the
                // global type, condition, target and options, so a later local rule equal to the
                // same global rule matches the merged entry again.
                for (int j = 0; j < result.Count; j++)
                {
                    if (!RuleEquals(localRules[i], result[j]))
                        continue;

                    result[j] = MergeRule(localRules[i], result[j]);
                    // Removes the local instance from the leftovers so it is not appended a second
                    // time after being merged.
                    userConfigs.Remove(localRules[i]);

                    break;
                }
            }

            result.AddRange(userConfigs);

            return result;
        }

        /// <summary>
        /// Only Enabled and Description come from the local rule; what the rule matches and how it
        /// looks (type, condition, target, color, options) always comes from the global rule.
        /// </summary>
        static Rule MergeRule(Rule localRule, Rule globalRule)
        {
            Rule result = new Rule();
            result.Enabled = localRule.Enabled;
            result.RuleType = globalRule.RuleType;
            result.Description = localRule.Description;
            result.Condition = globalRule.Condition;
            result.FormatTarget = globalRule.FormatTarget;
            result.Color = globalRule.Color;
            result.Options = globalRule.Options;
            return result;
        }

        /// <summary>
        /// Enabled, Description and Color are never compared, so a local copy that differs only in
        /// these still matches. Conditions are compared with ordinal, case-sensitive string
        /// equality.
        /// </summary>
        static bool RuleEquals(Rule left, Rule right)
        {
            if (left == right)
                return true;

            if (left.RuleType != right.RuleType)
                return false;

            // For non-conditional-format rules the options take part in identity; for
            // ConditionalFormat rules the format target does instead, and options are ignored.
            if (left.RuleType != Rule.Type.ConditionalFormat)
                return left.Condition == right.Condition &&
                    left.Options == right.Options;

            return left.FormatTarget == right.FormatTarget &&
                left.Condition == right.Condition;
        }

        /// <summary>
        /// Global filters come first. A local filter equal to any global one (per
        /// DateFilter.AreEqual) is dropped, so the global copy wins, and unmatched local filters
        /// are appended. The inner loop only sees global entries because nothing is added to result
        /// until after both loops. Both lists must be non-null.
        /// </summary>
        static List<DateFilter> MergeDateFilters(
            List<DateFilter> localFilters, List<DateFilter> globalFilters)
        {
            List<DateFilter> result = new List<DateFilter>();
            result.AddRange(globalFilters);

            List<DateFilter> configsToAdd = new List<DateFilter>();
            configsToAdd.AddRange(localFilters);

            for (int i = 0; i < localFilters.Count; i++)
            {
                for (int j = 0; j < result.Count; j++)
                {
                    if (!DateFilter.AreEqual(localFilters[i], result[j]))
                        continue;

                    configsToAdd.Remove(localFilters[i]);

                    break;
                }
            }

            result.AddRange(configsToAdd);

            return result;
        }

        /// <summary>
        /// Same scheme as MergeDateFilters, using UserFilter.AreEqual for matching.
        /// </summary>
        static List<UserFilter> MergeUserFilters(
            List<UserFilter> localFilters, List<UserFilter> globalFilters)
        {
            List<UserFilter> result = new List<UserFilter>();
            result.AddRange(globalFilters);

            List<UserFilter> configsToAdd = new List<UserFilter>();
            configsToAdd.AddRange(localFilters);

            for (int i = 0; i < localFilters.Count; i++)
            {
                for (int j = 0; j < result.Count; j++)
                {
                    if (!UserFilter.AreEqual(localFilters[i], result[j]))
                        continue;

                    configsToAdd.Remove(localFilters[i]);

                    break;
                }
            }

            result.AddRange(configsToAdd);

            return result;
        }

        /// <summary>
        /// Same scheme as MergeDateFilters, using BranchFilter.AreEqual for matching.
        /// </summary>
        static List<BranchFilter> MergeBranchFilters(
            List<BranchFilter> localFilters, List<BranchFilter> globalFilters)
        {
            List<BranchFilter> result = new List<BranchFilter>();
            result.AddRange(globalFilters);

            List<BranchFilter> configsToAdd = new List<BranchFilter>();
            configsToAdd.AddRange(localFilters);

            for (int i = 0; i < localFilters.Count; i++)
            {
                for (int j = 0; j < result.Count; j++)
                {
                    if (!BranchFilter.AreEqual(localFilters[i], result[j]))
                        continue;

                    configsToAdd.Remove(localFilters[i]);

                    break;
                }
            }

            result.AddRange(configsToAdd);

            return result;
        }

        /// <summary>
        /// Returns null instead of throwing when either the repository spec or the resolved user is
        /// missing.
        /// </summary>
        static SEID GetCurrentUser(WorkspaceInfo wkInfo)
        {
            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);
            if (repSpec == null)
                return null;

            Codice.Client.Common.ResolvedUser currentUser =
                Plastic.API.GetCurrentUser(repSpec.Server);
            if (currentUser == null)
                return null;

            return currentUser.User;
        }

        /// <summary>
        /// Logger whose only use here is the debug message for a missing global configuration.
        /// </summary>
        static readonly ILog mLog = LogManager.GetLogger("WorkspaceUIConfigurationLoader");
    }
}
