using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    /// <summary>
    /// Orders expanded tree nodes by the column named in the key, delegating to the matching
    /// comparison method on the node. The key is compared with the localized column titles, so it
    /// must be the current localized title; an unknown key makes every pair equal. Text columns use
    /// an invariant-culture, case-insensitive comparer, size uses a separate numeric comparer, and
    /// date needs none.
    /// </summary>
    public class ExpandedNodesComparer : IComparer<ExpandedTreeNode>
    {
        public int Compare(ExpandedTreeNode x, ExpandedTreeNode y)
        {
            if (x == null && y == null) return 0;
            // When exactly one side is null the result is 1, whichever argument that is.
            if (x == null || y == null) return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return x.CompareItem(
                    mTextComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
            {
                // Status is the only comparison that needs workspace information and the lock
                // status cache, which is why the constructor takes them.
                return x.CompareStatus(
                    mWorkspaceInfo,
                    mTextComparer, y, mLockStatusCache);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return x.CompareSize(
                    mNumericComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                return x.CompareNodeType(
                    mTextComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return x.CompareBranchName(
                    mTextComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return x.CompareChangeset(
                    mTextComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return x.CompareOwner(
                    mTextComparer, y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return x.CompareTimeStampUtc(y);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return x.CompareRepository(
                    mTextComparer, y);
            }

            // No matching column returns 0, so the sort gives no particular order.
            return 0;
        }

        public ExpandedNodesComparer(
            WorkspaceInfo wkInfo,
            string key,
            LockStatusCache lockStatusCache)
        {
            mKey = key;
            mWorkspaceInfo = wkInfo;
            mLockStatusCache = lockStatusCache;
        }

        IComparer mTextComparer = new CaseInsensitiveComparer(
            CultureInfo.InvariantCulture);

        IComparer mNumericComparer = new PositiveLongComparer();

        readonly string mKey;
        readonly WorkspaceInfo mWorkspaceInfo;
        readonly LockStatusCache mLockStatusCache;
    }
}
