/*
 * Builds the help conditions for the workspaces view: the item count, and whether a filter is set,
 * where a null or empty filter counts as none.
 */
using System.Collections.Generic;

namespace PlasticGui.Help.Conditions
{
    public static class WorkspacesConditions
    {
        public static List<Condition> Get(int itemsCount, string currentFilter)
        {
            List<Condition> result = new List<Condition>();

            result.Add(new Condition(
                "view-items-count",
                itemsCount));
            result.Add(new Condition(
                "filter-enabled",
                !string.IsNullOrEmpty(currentFilter)));

            return result;
        }
    }
}
