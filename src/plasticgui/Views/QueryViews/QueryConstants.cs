/*
 * Holds the fixed query texts used by the query views and composes full queries from a starting
 * query plus optional hidden, owner and date clauses. Date filters go through GetWhereClause. It
 * writes a relative phrase such as '1 months ago' for a preset range, or short dates for a picked
 * range. The first clause in a query takes the "where" form and any later clause takes the "and"
 * form, so callers choose the template by whether a where clause already precedes it.
 */
using System;
using System.Text;

using Codice.Client.BaseCommands.LayoutFilters;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public static class QueryConstants
    {
        public const string AttributesBeginningQuery = "find attributetype";
        public const string BranchesBeginningQuery = "find branch";
        public const string ChangesetsBeginningQuery = "find changeset";

        /// <summary>
        /// The {0} placeholder receives either a relative phrase such as '15 days ago' or a short
        /// date string.
        /// </summary>
        public const string DateFromWhereClause = "where date > '{0}'";
        public const string ModifiedDateFromWhereClause = "where modifieddate > '{0}'";

        public const string DateFromAndClause = "and date > '{0}'";
        public const string DateUntilAndClause = "and date <= '{0}'";

        public const string ModifiedDateUntilAndClause = "and modifieddate <= '{0}'";

        public const string HiddenBranchesWhereClause = "where hidden = 'true'";
        public const string HiddenChangesetsWhereClause = "where ignorehidden = 'T'";

        public const string CodeReviewsBeginningQuery = "find reviews";

        public const string LabelsBeginningQuery = "find label";
        public const string ShelvesBeginningQuery = "find shelves";

        public const string OwnerWhereClause = "where owner = 'me'";

        public const string RemovedBeginningQuery = "find removed";
        /// <summary>
        /// Filled with HalfMonthAgo by GetRemovedHalfMonthAgoWhereClause.
        /// </summary>
        public const string RemovedWhereClaure = "where owner = 'me' and date > '{0}'";

        public const string AttributesQuery = "find attributetype";

        public const string LabelsQuery = "find label";

        public const string BranchesQuery = "find branch";
        public const string ChangesetsQuery = "find changeset";
        public const string ChangesetsOnBranchQuery = "find changeset where branch='{0}' on repository '{1}'";

        public const string ReviewsOnObjectQuery = "find reviews where targetid='{0}'";
        public const string ReviewsQuery = "find reviews";

        public const string ShelvesQuery = "find shelves";

        public const string OneWeekAgo = "1 weeks ago";
        public const string HalfMonthAgo = "15 days ago";
        public const string OneMonthAgo = "1 months ago";
        public const string ThreeMonthsAgo = "3 months ago";
        public const string OneYearAgo = "1 years ago";

        /// <summary>
        /// Checks for an exact string match, so extra spaces or any added clause make a query
        /// non-default. The removed query counts as default only in its full form, "find removed
        /// where owner = 'me' and date &gt; '15 days ago'".
        /// </summary>
        public static bool IsDefaultQuery(
            string query)
        {
            if (query == BranchesBeginningQuery ||
                query == AttributesBeginningQuery ||
                query == LabelsBeginningQuery ||
                query == CodeReviewsBeginningQuery ||
                query == ShelvesBeginningQuery ||
                query == ChangesetsBeginningQuery ||
                query == GetRemovedQuery())
            {
                return true;
            }

            return false;
        }

        public static string GetRemovedQuery()
        {
            return string.Format(
                "{0} {1}",
                RemovedBeginningQuery,
                GetRemovedHalfMonthAgoWhereClause());
        }

        public static string BuildHiddenBranchesQuery()
        {
            return string.Format(
                "{0} {1}",
                BranchesBeginningQuery,
                HiddenBranchesWhereClause);
        }

        /// <summary>
        /// With a null filter the where clause is empty, and Trim removes the trailing space. So
        /// "find label" stays "find label". A one-week filter gives "find label where date &gt; '1
        /// weeks ago'".
        /// </summary>
        public static string BuildQueryFromDateFilter(
            string beginningQuery,
            DateFilter filter)
        {
            return string.Format("{0} {1}", beginningQuery, GetWhereClause(
                DateFromWhereClause, DateUntilAndClause, filter)).Trim();
        }

        /// <summary>
        /// The hidden clause already opens the where part, so the date clause then switches to its
        /// "and" form. For example, hidden with a one-month filter gives "find branch where hidden
        /// = 'true' and date &gt; '1 months ago'".
        /// </summary>
        public static string BuildBranchesQuery(
            Codice.Client.BaseCommands.LayoutFilters.DateFilter filter,
            bool showHiddenBranches)
        {
            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder();

            queryBuilder.Append(BranchesBeginningQuery);

            if (showHiddenBranches)
            {
                queryBuilder.Append(' ');
                queryBuilder.Append(HiddenBranchesWhereClause);
            }

            // An empty result, as from a null filter, adds nothing, so no trailing space is left.
            string whereClause = GetWhereClause(
                showHiddenBranches ? DateFromAndClause : DateFromWhereClause,
                DateUntilAndClause, filter);

            if (!string.IsNullOrEmpty(whereClause))
            {
                queryBuilder.Append(' ');
                queryBuilder.Append(whereClause);
            }

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Built the same way as BuildBranchesQuery, with the hidden-changesets clause opening the
        /// where part.
        /// </summary>
        public static string BuildChangesetsQuery(
            Codice.Client.BaseCommands.LayoutFilters.DateFilter filter,
            bool showHiddenChangesets)
        {
            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder();

            queryBuilder.Append(ChangesetsBeginningQuery);

            if (showHiddenChangesets)
            {
                queryBuilder.Append(' ');
                queryBuilder.Append(HiddenChangesetsWhereClause);
            }

            string whereClause = GetWhereClause(
                showHiddenChangesets ? DateFromAndClause : DateFromWhereClause,
                DateUntilAndClause, filter);

            if (!string.IsNullOrEmpty(whereClause))
            {
                queryBuilder.Append(' ');
                queryBuilder.Append(whereClause);
            }

            return queryBuilder.ToString();
        }

        /// <summary>
        /// Gives "find shelves" or "find shelves where owner = 'me'".
        /// </summary>
        public static string BuildShelvesQuery(bool showOnlyMyBranches)
        {
            System.Text.StringBuilder queryBuilder = new System.Text.StringBuilder();

            queryBuilder.Append(ShelvesBeginningQuery);

            if (!showOnlyMyBranches)
                return queryBuilder.ToString();

            queryBuilder.Append(' ');
            queryBuilder.Append(OwnerWhereClause);
            return queryBuilder.ToString();
        }

        /// <summary>
        /// Same shape as BuildQueryFromDateFilter, but it compares modifieddate instead of date.
        /// </summary>
        public static string BuildQueryFromLastActivityFilter(
            string beginningQuery,
            DateFilter filter)
        {
            return string.Format("{0} {1}", beginningQuery, GetWhereClause(
                ModifiedDateFromWhereClause, ModifiedDateUntilAndClause, filter)).Trim();
        }

        public static string GetDateWhereClause(string expression)
        {
            return string.Format(DateFromWhereClause, expression);
        }

        static string GetDateWhereClause(string whereClause, string expression)
        {
            return string.Format(whereClause, expression);
        }

        static string GetWhereClause(string whereClause, DateTime startDate)
        {
            return GetDateWhereClause(whereClause, GetShortDateString(startDate));
        }

        /// <summary>
        /// Joins the start condition and the end condition with a space. For example: "where date
        /// &gt; '&lt;start&gt;' and date &lt;= '&lt;end&gt;'".
        /// </summary>
        static string GetWhereClause(
            string whereClause,
            DateTime startDate,
            string andClause,
            DateTime endDate)
        {
            return string.Format("{0} {1}",
                    GetDateWhereClause(whereClause, GetShortDateString(startDate)),
                    string.Format(andClause, GetShortDateString(endDate)));
        }

        /// <summary>
        /// Returns an empty string for a null filter. A preset range returns only the start clause
        /// with its relative phrase, and andClause is not used. PickDate, or any value not listed,
        /// falls through to the explicit start date and, if enabled, the end date.
        /// </summary>
        static string GetWhereClause(string whereClause, string andClause, DateFilter dateFilter)
        {
            if (dateFilter == null)
                return string.Empty;

            switch (dateFilter.SinceTimeType)
            {
                case SinceTimeType.OneYearAgo:
                    return string.Format(whereClause, OneYearAgo);
                case SinceTimeType.ThreeMonthsAgo:
                    return string.Format(whereClause, ThreeMonthsAgo);
                case SinceTimeType.OneMonthAgo:
                    return string.Format(whereClause, OneMonthAgo);
                case SinceTimeType.HalfMonthAgo:
                    return string.Format(whereClause, HalfMonthAgo);
                case SinceTimeType.OneWeekAgo:
                    return string.Format(whereClause, OneWeekAgo);
                case SinceTimeType.PickDate:
                    break;
            }

            if (dateFilter.EndDateEnabled)
            {
                return GetWhereClause(
                    whereClause, dateFilter.StartDate,
                    andClause, dateFilter.EndDate);
            }

            return GetWhereClause(whereClause, dateFilter.StartDate);
        }

        static string GetRemovedHalfMonthAgoWhereClause()
        {
            return string.Format(RemovedWhereClaure, HalfMonthAgo);
        }

        /// <summary>
        /// Drops the time of day and formats with the current culture's short date pattern.
        /// </summary>
        static string GetShortDateString(DateTime dateTime)
        {
            return dateTime.Date.ToShortDateString();
        }
    }
}
