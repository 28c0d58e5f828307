/*
 * Reports whether the repository has a lock rule whose rule text is not blank after trimming.
 */
using Codice.CM.Common;

namespace PlasticGui.Help.Conditions
{
    public static class HasLockRulesCondition
    {
        public static bool Evaluate(RepositorySpec repSpec, IPlasticAPI api)
        {
            LockRule rule = api.GetLockRule(repSpec);

            return rule != null && !string.IsNullOrEmpty(rule.Rules.Trim());
        }
    }
}
