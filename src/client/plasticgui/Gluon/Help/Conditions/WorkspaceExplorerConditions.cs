/*
 * Builds the help conditions for the Gluon workspace explorer from workspace state, repository
 * queries and recorded explorer events. Event counts and timestamps are read directly, and
 * workspace and repository checks go through SecureCondition.Add. The out-of-date counts come last
 * because they can be skipped.
 */
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.Help.Conditions;
using System.Collections.Generic;

namespace PlasticGui.Gluon.Help.Conditions
{
    public static class WorkspaceExplorerConditions
    {
        public static List<Condition> Get(
            GuiHelpEvents events,
            WorkspaceInfo wkInfo,
            IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            SecureCondition.Add("workspace-gluon",
                () => api.IsGluonWorkspace(wkInfo),
                result);

            SecureCondition.Add("workspace-empty",
                () => IsEmptyWorkspaceCondition.Evaluate(wkInfo.ClientPath),
                result);

            SecureCondition.Add("repository-empty",
                () => IsEmptyRepositoryCondition.Evaluate(
                    wkInfo,
                    api.GetRepositorySpec(wkInfo),
                    api),
                result);

            // Each count and last-timestamp pair reads the same event name, so both describe the
            // same interaction.
            result.Add(new Condition(
                "gluon-wkexpl-contexmenu-count",
                events.GetEventCount("explorer-context-menu")));

            result.Add(new Condition(
                "gluon-wkexpl-contexmenu-last",
                events.GetEventLastTimestamp("explorer-context-menu")));

            result.Add(new Condition(
                "gluon-wkexpl-search-count",
                events.GetEventCount("explorer-search")));

            result.Add(new Condition(
                "gluon-wkexpl-search-last",
                events.GetEventLastTimestamp("explorer-search")));

            result.Add(new Condition(
                "history-items-clicked-count",
                events.GetEventCount("explorer-history")));

            result.Add(new Condition(
                "wkexpl-checkouts-count",
                events.GetEventCount("explorer-checkout")));

            // The repository spec is resolved inside this lambda too, separately from the
            // repository-empty check above.
            SecureCondition.Add("lockrules", () =>
                {
                    RepositorySpec repSpec = api.GetRepositorySpec(wkInfo);

                    return HasLockRulesCondition.Evaluate(repSpec, api);
                },
                result);

            // This condition is expensive and can cause the GUI to be slow.
            var outOfDateItems = OutOfDateItemsForGuiHelp.Calculate(wkInfo, api);
            // OutOfDateItemsForGuiHelp returns null when any cached local tree exceeds its node
            // limit. In that case the two out-of-date conditions are left out and the rest are
            // still returned.
            if (outOfDateItems == null)
                return result;

            int addedCount = 0;
            int changedCount = 0;

            // The totals are summed over all mounts. Example: a mount with 2 added and 3 changed
            // plus a mount with 0 added and 1 changed give new-files-to-download true and a count
            // of 4.
            foreach(
                Codice.CM.Common.Update.Partial.OutOfDateItemsByMount item in
                    outOfDateItems.GetOutOfDateItemsByMountList(
                        Codice.Client.Common.PathHelper.GetPathSorter()))
            {
                addedCount += item.Added.Count;
                changedCount += item.Changed.Count;
            }

            result.Add(new Condition(
                "new-files-to-download", addedCount > 0));
            result.Add(new Condition(
                "gluon-ouf-of-date-items-count", changedCount));

            return result;
        }
    }
}
