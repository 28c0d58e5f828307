/*
 * Builds the query-view conditions. The item count and filter state are added directly.
 * custom-query compares the stored default query for the view type with the current one, and is
 * dropped if that lookup throws.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.QueryViews;

namespace PlasticGui.Help.Conditions
{
    public static class QueryViewConditions
    {
        public static List<Condition> Get(
            WorkspaceInfo workspaceInfo,
            ViewType viewType,
            int itemsCount,
            string currentFilter,
            string currentQuery)
        {
            List<Condition> result = new List<Condition>();

            result.Add(new Condition("view-items-count", itemsCount));

            result.Add(new Condition("filter-enabled", !string.IsNullOrEmpty(currentFilter)));

            SecureCondition.Add("custom-query",
                () => ViewQueryStorer.Get(workspaceInfo).GetDefaultQuery(viewType) != currentQuery,
                result);

            return result;
        }
    }
}
