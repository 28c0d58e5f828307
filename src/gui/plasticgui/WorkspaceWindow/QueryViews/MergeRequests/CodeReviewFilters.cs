/*
 * Maps code review filter choices to localized labels and to query texts, and maps a query text
 * back to a filter. GetQueryForFilter and GetFilterFromQuery are inverses over the four fixed
 * queries. Any other query text is reported as Custom, and Custom hands back the caller's own
 * query.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public static class CodeReviewFilters
    {
        public enum FilterTypes
        {
            All = 0,
            Pending = 1,
            CreatedByMe = 2,
            AssignedToMe = 3,
            Custom = 4
        };

        public static string GetLocalizedFilter(FilterTypes filter)
        {
            switch (filter)
            {
                case FilterTypes.All:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReviewFiltersAll);
                case FilterTypes.Pending:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReviewFiltersPending);
                case FilterTypes.CreatedByMe:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReviewFiltersCreatedByMe);
                case FilterTypes.AssignedToMe:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReviewFiltersAssignedToMe);
                case FilterTypes.Custom:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.CodeReviewFiltersCustomQuery);
            }

            // Reached only for a value outside the five declared members; this text is not
            // localized.
            return "Unknown filter";
        }

        public static string GetQueryForFilter(
            FilterTypes filter, string defaultQuery)
        {
            switch (filter)
            {
                case FilterTypes.All:
                    return ALL_REVIEWS_QUERY;
                case FilterTypes.Pending:
                    return PENDING_REVIEWS_QUERY;
                case FilterTypes.CreatedByMe:
                    return CREATED_BY_ME_REVIEWS_QUERY;
                case FilterTypes.AssignedToMe:
                    return ASSIGNED_TO_ME_REVIEWS_QUERY;
                // Custom and any undeclared value land here, so the caller's current query is kept
                // rather than replaced.
                default:
                    return defaultQuery;
            }
        }

        public static FilterTypes GetFilterFromQuery(string query)
        {
            // Comparisons are exact and case-sensitive, so "find reviews " with a trailing space
            // or "Find reviews" maps to Custom.
            if (query == ALL_REVIEWS_QUERY)
                return FilterTypes.All;
            if (query == PENDING_REVIEWS_QUERY)
                return FilterTypes.Pending;
            if (query == CREATED_BY_ME_REVIEWS_QUERY)
                return FilterTypes.CreatedByMe;
            if (query == ASSIGNED_TO_ME_REVIEWS_QUERY)
                return FilterTypes.AssignedToMe;

            return FilterTypes.Custom;
        }

        /// <summary>
        /// These four texts are the only queries recognized as built-in filters; editing one
        /// changes both GetQueryForFilter and GetFilterFromQuery.
        /// </summary>
        const string ALL_REVIEWS_QUERY = "find reviews";
        const string PENDING_REVIEWS_QUERY = "find reviews where status = 0";
        const string CREATED_BY_ME_REVIEWS_QUERY = "find reviews where owner = 'me'";
        const string ASSIGNED_TO_ME_REVIEWS_QUERY = "find reviews where reviewer = 'me' and (status = 0 or status = 2)";
    }
}
