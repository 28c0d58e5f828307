/*
 * Immutable pair of a rule string and a boolean result, both fixed at construction.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items.LockRules
{
    public class LockRuleData
    {
        public readonly string Rule;
        public readonly bool Result;

        public LockRuleData(string rule, bool result)
        {
            Rule = rule;
            Result = result;
        }
    }
}
