/*
 * Orders pending branches for a column chosen by its localized title, the same way
 * ExcludedBranchComparer orders excluded branches. Name, comment, creator and GUID columns compare
 * displayed text case-insensitively under the invariant culture. Creation date sorts newest first
 * by the branch's local timestamp, and other columns leave every pair equal.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class PendingBranchComparer : IComparer<PendingBranch>
    {
        public PendingBranchComparer(string key, string server)
        {
            mKey = key;
            mServer = server;
        }

        public int Compare(PendingBranch x, PendingBranch y)
        {
            if (x == null || y == null)
                return (x == y) ? 0 : 1;

            if (IsStringComparison())
            {
                // For the creator column this resolves the owner's user name through the server
                // for both branches on each comparison.
                string xText = SyncObjectView.GetColumnText(x, mKey, mServer);
                string yText = SyncObjectView.GetColumnText(y, mKey, mServer);

                return mTextComparer.Compare(xText, yText);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                System.DateTime xTime = x.Branch.LocalTimeStamp;
                // Comparing y to x gives descending order, so a branch created later sorts ahead
                // of the other.
                return y.Branch.LocalTimeStamp.CompareTo(xTime);
            }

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
