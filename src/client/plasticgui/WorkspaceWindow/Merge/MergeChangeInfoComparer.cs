/*
 * Orders merge rows by one column of the merge view, chosen by its localized header text through
 * SetupSorting, which must be called before sorting. Text columns use the comparer picked by the
 * factory method, size uses a numeric comparer, and the sign is flipped for descending order.
 */
using System.Collections;
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeChangeInfoComparer : IComparer<MergeChangeInfo>
    {
        /// <summary>
        /// The default text order comes from the path sorter; the fast variant compares strings by
        /// ordinal character codes only.
        /// </summary>
        public static MergeChangeInfoComparer Build()
        {
            return new MergeChangeInfoComparer(PathHelper.GetPathSorter());
        }

        public static MergeChangeInfoComparer BuildWithFastTextComparer()
        {
            return new MergeChangeInfoComparer(System.StringComparer.Ordinal);
        }

        IComparer mNumericComparer = new PositiveLongComparer();
        string mKey;
        bool mbAscending;

        IComparer mTextComparer;

        MergeChangeInfoComparer(IComparer textComparer)
        {
            mTextComparer = textComparer;
        }

        public void SetupSorting(string key, bool bAscending)
        {
            mKey = key;
            mbAscending = bAscending;
        }

        public int Compare(MergeChangeInfo x, MergeChangeInfo y)
        {
            // Two nulls compare equal; if only one is null, the result is 1.
            if (x == null || y == null)
                return x == y ? 0 : 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetPath(), y.GetPath()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return GetReturnValue(
                    mNumericComparer.Compare(x.GetSize(), y.GetSize()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return GetReturnValue(
                    mTextComparer.Compare(x.GetAuthorString(), y.GetAuthorString()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DetailsColumn))
            {
                return GetReturnValue(
                    mTextComparer.Compare(x.GetDetailsString(), y.GetDetailsString()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ResolutionMethodColumn))
            {
                return GetReturnValue(
                    mTextComparer.Compare(x.GetResolutionString(), y.GetResolutionString()));
            }

            // Any other key, including the date and comment columns or a key never set by
            // SetupSorting, leaves every pair equal.
            return 0;
        }

        int GetReturnValue(int value)
        {
            // Descending order just negates the result: a text result of -1, meaning x before y,
            // becomes 1 and puts y first.
            if (mbAscending)
                return value;

            return -value;
        }
    }
}
