/*
 * Holds the cache and ignore-rule logic shared by the workspace conditions. IsOutOfDate treats a
 * condition stored in events for a path and event name as fresh for 15 minutes.
 * GetNotDefinedIgnoredRules builds the workspace's ignore filter and turns each rule into a sample
 * path under the workspace. It then asks the filter whether that path is ignored and collects the
 * rules whose answer differs from the expected one.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.Common;

namespace PlasticGui.Help.Conditions
{
    internal static class WorkspaceConditions
    {
        internal static bool IsOutOfDate(
            string wkPath, string eventName, GuiHelpEvents events, DateTime now)
        {
            DateTime lastTimestamp = events.GetWorkspaceConditionLastTimestamp(
                wkPath, eventName);

            // MinValue means nothing has been stored yet, so the condition counts as out of date.
            if (lastTimestamp == DateTime.MinValue)
                return true;

            // Example: stored at 10:00 and now 10:16 gives 16 minutes, which is over the limit, so
            // the value is recomputed. At 10:15 exactly it is still fresh.
            return now - lastTimestamp > UpToDateTimeSpanLimit;
        }

        internal static bool AreAllIgnoredRulesDefined(
            WorkspaceInfo wkInfo,
            string[] rules)
        {
            return GetNotDefinedIgnoredRules(wkInfo, rules).Count == 0;
        }

        internal static List<string> GetNotDefinedIgnoredRules(
            WorkspaceInfo wkInfo,
            string[] rules)
        {
            WkIgnoredFilesFilter ignoredFilter = WkIgnoredFilesFilter.CreateForWorkspace(
                GlobalConfig.Instance, wkInfo, true);

            // With no ignore rules configured, every requested rule is reported missing and no
            // paths are tested.
            if (!ignoredFilter.AreRulesDefined())
                return new List<string>(rules);

            List<string> notDefinedRules = new List<string>();

            foreach (string ignoredRule in rules)
            {
                bool isNegated = ignoredRule.StartsWith("!");
                string rule = isNegated ? ignoredRule.Substring(1) : ignoredRule;
                string pathToTest = FixDirSeparator(GetPathToTest(wkInfo.ClientPath, rule));
                bool isRuleDefined = ignoredFilter.IsIgnored(pathToTest);

                // A plain rule is defined when its sample path is ignored; a negated rule is
                // defined when its path is not ignored.
                if ((!isNegated && isRuleDefined) || (isNegated && !isRuleDefined))
                    continue;

                notDefinedRules.Add(ignoredRule);
            }

            return notDefinedRules;
        }

        internal static object IsWorkspaceUpdatedFromItemsView(GuiHelpEvents events)
        {
            DateTime itemsRefreshTimestamp = events.GetEventLastTimestamp("items-refresh");
            DateTime itemsUpdateTimestamp = events.GetEventLastTimestamp("items-update");
            return itemsUpdateTimestamp > itemsRefreshTimestamp;
        }
        internal const string RENAMED_PRIVATE_REGEXP = "^*.private.[0-9]+$";
        internal const string RENAMED_PRIVATE_META_REGEXP = "^*.private.[0-9]+.meta$";

        static string GetPathToTest(string wkPath, string rule)
        {
            // special cases
            if (rule == RENAMED_PRIVATE_REGEXP)
            {
                return wkPath + "/src/game/test/HumanoidForm.prefab.private.13";
            }

            if (rule == RENAMED_PRIVATE_META_REGEXP)
            {
                return wkPath + "/src/game/test/HumanoidForm.prefab.private.13.meta";
            }

            // global ignores
            if (rule.StartsWith("**/"))
                return Path.Combine(wkPath, rule.Substring(3));

            // '*.suo' becomes a random GUID followed by '.suo', giving a concrete file name that
            // the pattern must match.
            string wildCardProcessed = rule.StartsWith("*.") ?
                System.Guid.NewGuid().ToString() + rule.Substring(1) :
                rule;

            // A leading slash anchors the rule at the workspace root by plain concatenation; other
            // rules are combined as a relative path.
            return wildCardProcessed.StartsWith("/") ?
                wkPath + wildCardProcessed :
                Path.Combine(wkPath, wildCardProcessed);
        }

        static string FixDirSeparator(string path)
        {
            return path.Replace('/', Path.DirectorySeparatorChar);
        }

        static readonly TimeSpan UpToDateTimeSpanLimit = new TimeSpan(0, 15, 0);
    }
}
