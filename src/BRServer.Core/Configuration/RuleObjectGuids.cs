/*
 * Runs a rule's condition as a query for the object kind its FormatTarget selects and returns the
 * matching ids, never null.
 */
using System.Collections.Generic;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class RuleObjectGuids
    {
        public static HashSet<System.Guid> GetForRule(Rule rule, RepositorySpec repSpec, WorkspaceInfo wkInfo)
        {
            HashSet<System.Guid> guids = Plastic.API.FindGuids(
                repSpec,
                wkInfo,
                rule.Condition,
                GetObjectTypeForFormattedObject(rule.FormatTarget));

            // A null result from FindGuids is turned into an empty set, so callers can test
            // membership without a null check.
            return guids ?? new HashSet<System.Guid>();
        }

        static ObjectType GetObjectTypeForFormattedObject(Rule.FormattedObject formattedObject)
        {
            switch (formattedObject)
            {
                case Rule.FormattedObject.Changeset:
                    return ObjectType.Changeset;
                case Rule.FormattedObject.Label:
                    return ObjectType.Label;
                // Branch and any unlisted target both query branches.
                default:
                    return ObjectType.Branch;
            }
        }
    }
}
