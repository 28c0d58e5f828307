/*
 * Orders incoming changes by the column chosen through SetupSorting, and IncomingChangesTree uses
 * it to sort each category. Build compares text with the path sorter, while
 * BuildWithFastTextComparer uses plain ordinal comparison for large sets. Descending order negates
 * each result, and any key that is not handled here treats every pair as equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class IncomingChangeInfoComparer : IComparer<IncomingChangeInfo>
    {
        public static IncomingChangeInfoComparer Build()
        {
            return new IncomingChangeInfoComparer(
                PathHelper.GetPathSorter());
        }

        public static IncomingChangeInfoComparer BuildWithFastTextComparer()
        {
            return new IncomingChangeInfoComparer(
                StringComparer.Ordinal);
        }

        IncomingChangeInfoComparer(IComparer textComparer)
        {
            mTextComparer = textComparer;
        }

        /// <summary>
        /// Must be called before Compare. While no key is set, every comparison returns 0.
        /// </summary>
        public void SetupSorting(string key, bool bAscending)
        {
            mKey = key;
            mbAscending = bAscending;
        }

        public int Compare(IncomingChangeInfo x, IncomingChangeInfo y)
        {
            // Two nulls are equal. If only one side is null, the result is 1 whichever side it is.
            if (x == null || y == null)
                return (x == y) ? 0 : 1;

            if (mKey == PlasticLocalization.GetString(
                        PlasticLocalization.Name.PathColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetPathString(), y.GetPathString()));
            }

            if (mKey == PlasticLocalization.GetString(
                        PlasticLocalization.Name.LastEditedByColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetLastEditedBy(), y.GetLastEditedBy()));
            }

            if (mKey == PlasticLocalization.GetString(
                        PlasticLocalization.Name.SizeColumn))
            {
                // Sizes are compared with PositiveLongComparer rather than the text comparer.
                return GetReturnValue(mNumericComparer.Compare(x.GetSize(), y.GetSize()));
            }

            if (mKey == PlasticLocalization.GetString(
                        PlasticLocalization.Name.DateModifiedColumn))
            {
                return GetReturnValue(x.GetModifiedDate().CompareTo(y.GetModifiedDate()));
            }

            // The Comment column and any other key fall through here and leave the order
            // unchanged.
            return 0;
        }

        int GetReturnValue(int value)
        {
            if (mbAscending)
                return value;

            // For example, a result of 1 becomes -1 in descending order.
            return -value;
        }

        string mKey;
        bool mbAscending;

        IComparer mTextComparer;
        IComparer mNumericComparer = new PositiveLongComparer();
    }
}
