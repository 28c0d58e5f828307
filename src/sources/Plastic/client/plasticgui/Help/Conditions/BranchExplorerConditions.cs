/*
 * Collects the named conditions that the help system evaluates for the branch explorer view. Get
 * first adds three values passed in by the caller. AddConditionsFromResult then adds values read
 * from the computed branch explorer tree, and AddConditionsFromEvents adds counts and last
 * timestamps of recorded help events. Every value is wrapped in a lambda and handed to
 * SecureCondition.Add together with the one result list, which Get returns in the order the
 * conditions were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.BranchExplorer.ExplorerTree;
using Codice.Client.BaseCommands.BranchExplorer;

using PlasticGui.WorkspaceWindow.QueryViews.Branches;

namespace PlasticGui.Help.Conditions
{
    public static class BranchExplorerConditions
    {
        /// <summary>
        /// Builds the full condition list for one branch explorer display. The caller supplies the
        /// filter date, the calculation time and whether only relevant changesets are shown; the
        /// tree and the API feed the remaining conditions.
        /// </summary>
        public static List<Condition> Get(
            GuiHelpEvents events,
            BrExTree brExTree,
            DateTime filterDateTime,
            int brExCalculationTime,
            bool bOnlyRelevantsOptionEnabled,
            IPlasticAPI api)
        {
            List<Condition> result = new List<Condition>();

            SecureCondition.Add(
                "brex-filter-datetime",
                () => filterDateTime,
                result);

            SecureCondition.Add(
                "brex-time",
                () => brExCalculationTime,
                result);

            SecureCondition.Add(
                "brex-only-relevants-option-enabled",
                () => bOnlyRelevantsOptionEnabled,
                result);

            AddConditionsFromResult(
                brExTree,
                result,
                api);

            AddConditionsFromEvents(
                events,
                result);

            return result;
        }

        static void AddConditionsFromResult(
            BrExTree brExTree,
            List<Condition> result,
            IPlasticAPI api)
        {
            // The repository spec tested for emptiness is that of the tree's main repository, and
            // the check goes through the API given by the caller.
            SecureCondition.Add(
                "repository-empty",
                () => IsEmptyRepositoryCondition.Evaluate(
                    null,
                    brExTree.GetMainRepInfo().GetRepSpec(),
                    api),
                result);

            // True only when the tree holds zero changesets.
            SecureCondition.Add(
                "brex-no-data-found",
                () => brExTree.GetChangesetCount() == 0,
                result);

            SecureCondition.Add(
                "brex-nonrelevant-count",
                () => NonRelevantChangesetCount(brExTree),
                result);

            SecureCondition.Add(
                "brex-branches-count",
                () => brExTree.GetBranches().Count,
                result);
        }

        static void AddConditionsFromEvents(
            GuiHelpEvents events,
            List<Condition> result)
        {
            // Most event names below are read twice, once as a count and once as a last timestamp;
            // open and custom colors are only counted. Condition names and event names are
            // separate strings (for example "brex-contexmenu-count" reads "brex-context-menu"), so
            // renaming one does not rename the other.
            SecureCondition.Add(
                "brex-open-count",
                () => events.GetEventCount("brex-open"),
                result);

            SecureCondition.Add(
                "brex-contexmenu-count",
                () => events.GetEventCount("brex-context-menu"),
                result);

            SecureCondition.Add(
                "brex-contexmenu-last",
                () => events.GetEventLastTimestamp("brex-context-menu"),
                result);

            SecureCondition.Add(
                "brex-onlyrelevant-count",
                () => events.GetEventCount("brex-only-relevant"),
                result);

            SecureCondition.Add(
                "brex-onlyrelevant-last",
                () => events.GetEventLastTimestamp("brex-only-relevant"),
                result);

            SecureCondition.Add(
                "brex-search-count",
                () => events.GetEventCount("brex-search"),
                result);

            SecureCondition.Add(
                "brex-search-last",
                () => events.GetEventLastTimestamp("brex-search"),
                result);

            SecureCondition.Add(
                "brex-filterbranches-count",
                () => events.GetEventCount("brex-filter-branches"),
                result);

            SecureCondition.Add(
                "brex-filterbranches-last",
                () => events.GetEventLastTimestamp("brex-filter-branches"),
                result);

            SecureCondition.Add(
                "brex-customcolors-count",
                () => events.GetEventCount("brex-custom-colors"),
                result);
        }

        /// <summary>
        /// Counts the changesets whose IsRelevant flag is false. The date ordering of the source
        /// sequence does not change the count, so a tree of 10 changesets with 3 relevant ones
        /// yields 7.
        /// </summary>
        static int NonRelevantChangesetCount(BrExTree brExTree)
        {
            return brExTree.GetChangesetsSortedByDate().
                Where(cset => !cset.IsRelevant).Count();
        }
    }
}
