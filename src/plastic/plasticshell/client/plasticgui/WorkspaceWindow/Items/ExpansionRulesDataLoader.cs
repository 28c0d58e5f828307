/*
 * Rebuilds display rules from stored ExpansionRule entries, which hold only branch GUIDs. Source
 * GUIDs are looked up in the repository resolved from sourceRepSpec, and destination GUIDs in
 * targetRepInfo. The output keeps the input order.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class ExpansionRulesDataLoader
    {
        public static List<ExpansionRuleData> GetExpansionRules(
            RepositorySpec sourceRepSpec,
            RepositoryInfo targetRepInfo,
            IList<ExpansionRule> expansionRules)
        {
            List<ExpansionRuleData> result = new List<ExpansionRuleData>();

            RepositoryInfo repInfo = RepositorySpecResolverProvider.Get().
                GetRepInfo(sourceRepSpec);

            foreach (ExpansionRule expansionRule in expansionRules)
            {
                ExpansionRuleData rule = new ExpansionRuleData();

                rule.SourceBranch = LoadBranchByGuid(repInfo, expansionRule.Branch);

                // The lookup fails when the repository can't be resolved or has no such branch. A
                // placeholder named with the GUID string then keeps the rule visible and keeps its
                // GUID.
                if (rule.SourceBranch == null)
                {
                    rule.SourceBranch = new BranchInfo(expansionRule.Branch.ToString());
                    rule.SourceBranch.GUID = expansionRule.Branch;
                }

                rule.DestinationBranch = LoadBranchByGuid(targetRepInfo, expansionRule.TargetBranch);

                if (rule.DestinationBranch == null)
                {
                    rule.DestinationBranch = new BranchInfo(expansionRule.TargetBranch.ToString());
                    rule.DestinationBranch.GUID = expansionRule.TargetBranch;
                }

                rule.IsUserDefined = expansionRule.bIsUserDefined;

                result.Add(rule);
            }

            return result;
        }

        static BranchInfo LoadBranchByGuid(RepositoryInfo repInfo, Guid guid)
        {
            // An unresolved repository gives null, which the caller turns into a placeholder.
            if (repInfo == null)
                return null;

            return CmConnection.Get().GetBranchHandler(repInfo.Server).
                GetBranchInfo(repInfo.Id, guid);
        }
    }
}
