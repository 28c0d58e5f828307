/*
 * Orders excluded branches for a column chosen by its localized title. Name, comment, creator and
 * GUID columns compare their displayed text case-insensitively under the invariant culture. The
 * creation date column sorts newest first, and any other column treats all branches as equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class ExcludedBranchComparer : IComparer<ExcludedBranch>
    {
        public ExcludedBranchComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(ExcludedBranch x, ExcludedBranch y)
        {
            if (x == null || y == null)
                return (x == y) ? 0 : 1;

            if (IsStringComparison())
            {
                string xText = SyncObjectView.GetColumnText(x, mKey, mServer);
                string yText = SyncObjectView.GetColumnText(y, mKey, mServer);

                return mTextComparer.Compare(xText, yText);
            }

            // The arguments are reversed to get descending order: if x is newer,
            // y.UtcDate.CompareTo(x.UtcDate) is negative and x sorts first.
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
                return y.UtcDate.CompareTo(x.UtcDate);

            return 0;
        }

        bool IsStringComparison()
        {
            return mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ObjectNameColumn) ||
                mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn) ||
                mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn) ||
                mKey == PlasticLocalization.GetString(PlasticLocalization.Name.GuidColumn);
        }

        readonly string mKey;
        readonly string mServer;
        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
