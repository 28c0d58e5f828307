/*
 * Turns enabled inclusion and exclusion rules into branch layout filters by running each rule's
 * condition as a branch query, keeping the order in which the rules appear.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands.BranchExplorer.Layout;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class ObtainFilters
    {
        public static FilterCollection FromRules(
            WorkspaceInfo wkInfo, RepositorySpec repSpec, List<Rule> rules)
        {
            FilterCollection collection = new FilterCollection();

            foreach (Rule rule in rules)
            {
                if (!rule.Enabled)
                    continue;

                // Formatting rules and disabled rules contribute nothing to layout filtering.
                if (rule.RuleType != Rule.Type.InclusionRule
                    && rule.RuleType != Rule.Type.ExclusionRule)
                    continue;

                // The query always targets branches, whatever the rule's FormatTarget. A null
                // condition becomes an empty query string, and rule.Options travels with the found
                // branch ids.
                BrExLayoutFilter filter = new BrExLayoutFilter(
                    Plastic.API.FindGuids(
                        repSpec, wkInfo, rule.Condition ?? string.Empty, ObjectType.Branch),
                    rule.Options);

                if (rule.RuleType == Rule.Type.InclusionRule)
                    collection.IncludedFilters.Add(filter);
                else if (rule.RuleType == Rule.Type.ExclusionRule)
                    collection.ExcludedFilters.Add(filter);
            }

            return collection;
        }
    }
}
