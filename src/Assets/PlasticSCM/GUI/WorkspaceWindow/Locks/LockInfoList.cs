/*
 * Holds the locks of one repository plus an optional filtered view of them, and sorts or filters
 * that view for the locks table. GetLocks returns the filtered list while a non-empty filter is
 * applied and the full list otherwise. GetCount, Sort and callers therefore all work on whichever
 * list is current. Filtering checks each lock against the text its columns display, using the
 * fixed column set in mColumnNames.
 */
using System.Collections.Generic;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.QueryViews;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public class LockInfoList
    {
        public LockInfoList(RepositorySpec repSpec, List<LockInfo> locks)
        {
            mRepSpec = repSpec;
            // The list is stored as given, so Sort reorders the caller's list in place when no
            // filter is applied.
            mLocks = locks;
        }

        public int GetCount()
        {
            return GetLocks().Count;
        }

        public List<LockInfo> GetLocks()
        {
            if (mFilteredLocks != null)
                return mFilteredLocks;

            return mLocks;
        }

        /// <summary>
        /// Sorting while filtered reorders only the filtered list. mLocks keeps its order, and a
        /// later Filter call rebuilds the filtered list in mLocks order.
        /// </summary>
        public void Sort(string columnKey, bool bAscending)
        {
            List<LockInfo> locks = GetLocks();

            locks.Sort(new LocksViewComparer(mRepSpec, columnKey));

            if (!bAscending)
            {
                locks.Reverse();
            }
        }

        public void Filter(Filter filter)
        {
            // A null or empty filter drops the filtered view, so GetLocks falls back to every
            // lock.
            if (filter == null || filter.IsEmpty)
            {
                mFilteredLocks = null;
                return;
            }

            mFilteredLocks = new List<LockInfo>();

            foreach (LockInfo lockInfo in mLocks)
            {
                if (IsFilterMatch(filter, mColumnNames, lockInfo))
                    mFilteredLocks.Add(lockInfo);
            }
        }

        /// <summary>
        /// Two locks count as the same when they share RepId and ItemGuid. Two nulls are equal; one
        /// null is not.
        /// </summary>
        public static bool AreLockInfosEqual(LockInfo x, LockInfo y)
        {
            if (x == null || y == null)
                return x == y;

            return x.RepId.Equals(y.RepId) && x.ItemGuid.Equals(y.ItemGuid);
        }

        bool IsFilterMatch(
            Filter filter,
            List<string> columnNames,
            LockInfo lockInfo)
        {
            if (filter == null || filter.IsEmpty)
                return true;

            // A plain text filter matches when any one column's text matches. A parameterized
            // filter needs every column to pass MatchParameter.
            if (filter.IsNonParameterizedFilter)
                return IsFullMatch(filter, columnNames, lockInfo);

            return IsFilterParameterized(filter, columnNames, lockInfo);
        }

        bool IsFullMatch(
            Filter filter,
            IList<string> columnNames,
            LockInfo lockInfo)
        {
            foreach (string columnName in columnNames)
            {
                string text = LockInfoView.GetColumnText(mRepSpec, lockInfo, columnName);

                if (filter.MatchFull(text))
                    return true;
            }

            return false;
        }

        bool IsFilterParameterized(
            Filter filter,
            IList<string> columnNames,
            LockInfo lockInfo)
        {
            foreach (string columnName in columnNames)
            {
                string text = LockInfoView.GetColumnText(mRepSpec, lockInfo, columnName);

                if (!filter.MatchParameter(text, columnName))
                    return false;
            }

            return true;
        }

        List<LockInfo> mFilteredLocks;

        readonly List<LockInfo> mLocks;
        readonly RepositorySpec mRepSpec;

        static readonly List<string> mColumnNames = new List<string>()
        {
            PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.OwnerColumn),
            PlasticLocalization.GetString(PlasticLocalization.Name.DestinationBranchColumn)
        };
    }
}
