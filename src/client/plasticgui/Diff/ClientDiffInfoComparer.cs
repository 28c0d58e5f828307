/*
 * Orders ClientDiffInfo rows in a sortable diff list. Initialize stores a column key and a
 * direction, and Compare picks the field to compare by matching that key against the localized
 * column titles, so Initialize must run before any sort. Text columns compare case-insensitively
 * under the invariant culture. GetReturnValue turns each raw result into the chosen direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Diff
{
    internal class ClientDiffInfoComparer : IComparer<ClientDiffInfo>
    {
        internal void Initialize(string key, bool bAscending)
        {
            mKey = key;
            mbAscending = bAscending;
        }

        public int Compare(ClientDiffInfo x, ClientDiffInfo y)
        {
            if (x == null || y == null)
                return x == y ? 0 : 1;

            // The key is matched against localized title text, so it must be exactly the string
            // the column header shows; a key matching none of the four titles makes every pair
            // compare equal (0).
            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.PathColumn))
            {
                return GetReturnValue(mTextComparer.Compare(
                    x.GetPathString(), y.GetPathString()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return GetReturnValue(mTextComparer.Compare(
                    x.GetUserName(), y.GetUserName()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                // The arguments are swapped here, so with ascending set a later date sorts first:
                // x on 5 May and y on 1 May give a negative result, placing x first.
                return GetReturnValue(y.GetLocalRevisionDateTime().CompareTo(
                    x.GetLocalRevisionDateTime()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return GetReturnValue(mTextComparer.Compare(
                    x.GetRepositorySpec(), y.GetRepositorySpec()));
            }

            return 0;
        }

        /// <summary>
        /// Keeps the raw result for ascending order and negates it for descending, e.g. a text
        /// result of -1 becomes 1.
        /// </summary>
        int GetReturnValue(int value)
        {
            if (mbAscending)
                return value;

            return -value;
        }

        string mKey;
        bool mbAscending;

        IComparer mTextComparer = new CaseInsensitiveComparer(CultureInfo.InvariantCulture);
    }
}
