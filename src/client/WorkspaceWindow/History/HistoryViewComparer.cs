/*
 * Orders history entries by one column, chosen by the localized column name given at construction.
 * Changeset sorts numerically on the text HistoryInfoView produces. Branch, comment and creator
 * compare text without regard to case. Creation date compares timestamps. Size places entries
 * without a size first. Any other key treats all entries as equal.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.History
{
    public class HistoryViewComparer : IComparer<RepObjectInfo>
    {
        public HistoryViewComparer(
            string wkClientPath, RepositorySpec repSpec, string key)
        {
            mWkClientPath = wkClientPath;
            mRepSpec = repSpec;
            mKey = key;
        }

        public int Compare(RepObjectInfo x, RepObjectInfo y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null || y == null)
                return 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                // The changeset column text is parsed to a number, so "9" sorts before "10", which
                // plain text comparison would not do.
                return mNumericComparer.Compare(
                    System.Convert.ToInt64(
                        HistoryInfoView.GetColumnText(
                            mWkClientPath, mRepSpec, x, mKey)),
                    System.Convert.ToInt64(
                            HistoryInfoView.GetColumnText(
                                mWkClientPath, mRepSpec, y, mKey))
                );
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn) ||
                mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn) ||
                mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return mTextComparer.Compare(
                    HistoryInfoView.GetColumnText(
                        mWkClientPath, mRepSpec, x, mKey),
                    HistoryInfoView.GetColumnText(
                            mWkClientPath, mRepSpec, y, mKey));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreationDateColumn))
            {
                return x.LocalTimeStamp.CompareTo(y.LocalTimeStamp);
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                // Only HistoryRevision has a size. Two entries without one compare equal, and an
                // entry without one sorts before an entry with one.
                if (!(x is HistoryRevision) && !(y is HistoryRevision))
                    return 0;

                if (!(x is HistoryRevision))
                    return -1;

                if (!(y is HistoryRevision))
                    return 1;

                return mNumericComparer.Compare(
                    ((HistoryRevision)x).Size,
                    ((HistoryRevision)y).Size);
            }

            return 0;
        }

        string mWkClientPath;
        RepositorySpec mRepSpec;
        string mKey;

        /// <summary>
        /// Uses the invariant culture so text ordering does not change with the user's locale.
        /// </summary>
        IComparer mTextComparer =
            new CaseInsensitiveComparer(System.Globalization.CultureInfo.InvariantCulture);

        IComparer mNumericComparer = new PositiveLongComparer();
    }
}
