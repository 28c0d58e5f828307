/*
 * Orders LockInfo entries for the locks table by one column. Text columns compare the text
 * LockInfoView displays, case-insensitively with the invariant culture. The date column compares
 * raw UtcTicks. Any other column reports every pair as equal.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using System.Globalization;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public class LocksViewComparer : IComparer<LockInfo>
    {
        public LocksViewComparer(RepositorySpec repSpec, string columnKey)
        {
            mRepSpec = repSpec;
            mColumnKey = columnKey;
        }

        public int Compare(LockInfo x, LockInfo y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null || y == null)
                return 1;

            if (mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn) ||
                mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn) ||
                mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn) ||
                mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.OwnerColumn) ||
                mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.DestinationBranchColumn))
            {
                // Example: the Branch column sorts by branch name as displayed, not by branch id,
                // and "main" and "Main" compare equal.
                return mTextComparer.Compare(
                    LockInfoView.GetColumnText(mRepSpec, x, this.mColumnKey),
                    LockInfoView.GetColumnText(mRepSpec, y, this.mColumnKey));
            }

            if (mColumnKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                // Sorts oldest first; callers get newest first by reversing, as LockInfoList.Sort
                // does when bAscending is false.
                return mDateDescComparer.Compare(x, y);
            }

            return 0;
        }

        RepositorySpec mRepSpec;
        string mColumnKey;

        static IComparer<LockInfo> mDateDescComparer = new LockInfoByDateComparer();

        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);

        class LockInfoByDateComparer : IComparer<LockInfo>
        {
            public int Compare(LockInfo x, LockInfo y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }

                // A null entry sorts before any lock.
                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                return x.UtcTicks.CompareTo(y.UtcTicks);
            }
        }
    }
}
