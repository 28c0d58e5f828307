/*
 * Holds the editable list of expansion rules and converts it into ExpansionRule objects keyed only
 * by branch GUIDs. SetRules keeps the caller's list reference, so AddRule and DeleteRule change
 * that same list. CleanRules swaps in a new list and leaves the earlier one untouched.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class ExpansionRulesDataConfigurator
    {
        public List<ExpansionRuleData> ExpansionRules { get { return mExpansionRules; } }

        public void SetRules(List<ExpansionRuleData> expansionRules)
        {
            mExpansionRules = expansionRules;
        }

        public void AddRule(ExpansionRuleData rule)
        {
            mExpansionRules.Add(rule);
        }

        public void DeleteRule(ExpansionRuleData rule)
        {
            mExpansionRules.Remove(rule);
        }

        public void DeleteRule(int index)
        {
            // An out-of-range index is ignored silently instead of throwing.
            if (IsInvalidIndex(index))
                return;

            mExpansionRules.RemoveAt(index);
        }

        public void CleanRules()
        {
            mExpansionRules = new List<ExpansionRuleData>();
        }

        public IList<ExpansionRule> GetExpansionRules()
        {
            List<ExpansionRule> result = new List<ExpansionRule>();

            foreach (ExpansionRuleData expansionRule in mExpansionRules)
            {
                result.Add(GetExpansionRule(expansionRule));
            }

            return result;
        }

        public ExpansionRuleData GetSourceBranchRule(System.Guid srcBranchGuid)
        {
            // Returns the first rule whose source branch GUID matches and skips null entries; a
            // later duplicate is never returned.
            foreach (ExpansionRuleData rule in mExpansionRules)
            {
                if (rule == null)
                    continue;

                if (rule.SourceBranch.GUID == srcBranchGuid)
                    return rule;
            }

            return null;
        }

        ExpansionRule GetExpansionRule(ExpansionRuleData expansionRule)
        {
            // Only the two GUIDs and the user-defined flag are carried over; the branch names are
            // dropped.
            return new ExpansionRule
            {
                Branch = expansionRule.SourceBranch.GUID,
                TargetBranch = expansionRule.DestinationBranch.GUID,
                bIsUserDefined = expansionRule.IsUserDefined
            };
        }

        bool IsInvalidIndex(int index)
        {
            return index < 0 || index >= mExpansionRules.Count;
        }

        List<ExpansionRuleData> mExpansionRules = new List<ExpansionRuleData>();
    }
}
