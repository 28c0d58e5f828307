/*
 * Finds the items removed from a workspace's repository and supplies what the Gluon undelete view
 * needs to show and sort them. Get builds a find-removed query from the owner choice and a date,
 * runs it, and wraps each RemovedRealizationInfo in Data with its owner name and branch name
 * resolved. Other helpers read an existing query back into an owner option and a date.
 * GetColumnText and Comparer pick a field by matching the localized column header text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;
using Codice.Client.Common;
using PlasticGui.WorkspaceWindow;

namespace PlasticGui.Gluon.Undelete
{
    public static class DeletedItems
    {
        public static DataList Get(
            WorkspaceInfo wkInfo,
            string owner,
            DateTime since)
        {
            var findQuery = BuildQuery(
                owner, since);

            QueryResult result = Plastic.API.FindQuery(wkInfo, findQuery);

            // Only the first repository info and the first result set are read, so the query must
            // return at least one of each.
            RepositorySpec repSpec = result.RepInfos[0].GetRepSpec();

            List<Data> items = new List<Data>();

            foreach (RemovedRealizationInfo item in (IEnumerable)result.Result[0])
            {
                // Owner and branch names are resolved here once per item, one lookup each, rather
                // than on every display.
                items.Add(new Data(item,
                    Plastic.API.GetUserName(repSpec.Server, item.Owner),
                    BranchInfoCache.GetBranch(repSpec, item.DirRev.BranchId).Name));
            }

            return new DataList(repSpec, items);
        }

        /// <summary>
        /// Only the localized 'me' option adds an owner filter; any other owner text means no owner
        /// filter. Example: 'me' with a date gives find removed where owner = 'me' and date &gt;
        /// '&lt;short date&gt;', and no owner filter with no date gives plain find removed.
        /// </summary>
        public static string BuildQuery(
            string owner,
            DateTime? since)
        {
            string queryOwner = owner == PlasticLocalization.GetString(
                PlasticLocalization.Name.MeOwnerOption) ? "owner = 'me'" : string.Empty;

            // ToShortDateString formats the date, so its text follows the current culture.
            string queryDate = since.HasValue ?
                string.Format(
                    "date > '{0}'", since.Value.ToShortDateString()) :
                    string.Empty;

            if (string.IsNullOrEmpty(queryOwner)
                && string.IsNullOrEmpty(queryDate))
            {
                return "find removed";
            }

            string whereCondition = " where ";
            if (!string.IsNullOrEmpty(queryOwner)
                && !string.IsNullOrEmpty(queryDate))
                whereCondition += queryOwner + " and " + queryDate;
            else if (!string.IsNullOrEmpty(queryDate))
                whereCondition += queryDate;
            else
                whereCondition += queryOwner;

            return "find removed" + whereCondition;
        }

        public static PlasticLocalization.Name GetOwnerFromDefaultQuery(string defaultQuery)
        {
            // Any query that contains the localized 'me' text maps to the me option; all other
            // queries map to any owner.
            return defaultQuery.Contains(PlasticLocalization.GetString(
                PlasticLocalization.Name.MeOwnerOption))
                ? PlasticLocalization.Name.MeOwnerOption
                : PlasticLocalization.Name.AnyOwnerOption;
        }

        public static DateTime? GetDateTimeFromDefaultQuery(string defaultQuery)
        {
            // Takes the text after the first '>', turns quotes into spaces and trims it. If there
            // is no '>', IndexOf returns -1 and the whole query is used.
            string dateAsString =
                defaultQuery.Substring(defaultQuery.IndexOf(">") + 1)
                    .Replace('\'', ' ').Trim();

            // Named date constants are translated before a normal parse is tried; text that is
            // neither gives null.
            if (DateConstants.IsDateConstant(dateAsString))
                return DateConstants.TranlateDateConstant(dateAsString);

            if (!DateTime.TryParse(dateAsString, out DateTime result))
                return null;

            return result;
        }

        /// <summary>
        /// Columns are matched by their localized header text, and an unknown header gives an empty
        /// string.
        /// </summary>
        public static string GetColumnText(Data deleted, string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.ItemColumn))
                return deleted.CmPath;

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.LastEditedByColumn))
                return deleted.Owner;

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.DateModifiedColumn))
                return deleted.TimeStamp.ToString();

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.CommentColumn))
                return deleted.Comment;

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.ChangesetColumn))
                return deleted.Changeset.ToString();

            if (columnIdentifier == PlasticLocalization.GetString(
                    PlasticLocalization.Name.BranchColumn))
                return deleted.BranchName;

            return string.Empty;
        }

        public class DataList
        {
            public readonly RepositorySpec RepSpec;
            public readonly List<Data> Items;

            public DataList(RepositorySpec spec, List<Data> items)
            {
                RepSpec = spec;
                Items = items;
            }
        }

        /// <summary>
        /// Owner and branch name are fixed at construction; the other properties read through to
        /// the wrapped RemovedRealizationInfo on every access.
        /// </summary>
        public class Data
        {
            public readonly string Owner;
            public readonly string BranchName;

            public string CmPath { get { return mInfo.CmPath; } }
            public DateTime TimeStamp { get { return mInfo.LocalTimeStamp; } }
            public string Comment { get { return mInfo.Comment; } }
            public long Changeset { get { return mInfo.DirRev.Changeset; } }

            public RemovedRealizationInfo GetRemovedRealizationInfo()
            {
                return mInfo;
            }

            internal Data(
                RemovedRealizationInfo info,
                string owner,
                string branch)
            {
                mInfo = info;

                Owner = owner;
                BranchName = branch;
            }

            RemovedRealizationInfo mInfo;
        }

        /// <summary>
        /// Sorts by the column chosen at construction. Text columns compare case-insensitively
        /// under the invariant culture, the changeset column uses the numeric comparer, and the
        /// date column compares timestamps. An unknown column treats all items as equal.
        /// </summary>
        public class Comparer : IComparer<Data>
        {
            public Comparer(string column)
            {
                mColumn = column;
            }

            int IComparer<Data>.Compare(Data x, Data y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null || y == null)
                    return 1;

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.ItemColumn))
                {
                    return mTextComparer.Compare(
                        x.CmPath, y.CmPath);
                }

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.LastEditedByColumn))
                {
                    return mTextComparer.Compare(
                        x.Owner, y.Owner);
                }

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.CommentColumn))
                {
                    return mTextComparer.Compare(
                        x.Comment, y.Comment);
                }

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.ChangesetColumn))
                {
                    return mNumericComparer.Compare(
                        x.Changeset, y.Changeset);
                }

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.BranchColumn))
                {
                    return mTextComparer.Compare(
                        x.BranchName, y.BranchName);
                }

                if (mColumn == PlasticLocalization.GetString(
                    PlasticLocalization.Name.DateModifiedColumn))
                {
                    return x.TimeStamp.CompareTo(y.TimeStamp);
                }

                return 0;
            }

            string mColumn;

            IComparer mTextComparer =
                new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
            IComparer mNumericComparer = new PositiveLongComparer();
        }
    }
}
