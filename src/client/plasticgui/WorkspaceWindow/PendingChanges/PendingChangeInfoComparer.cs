/*
 * Orders pending change nodes by the column chosen in SetupSorting, using each node's cached
 * column values. Text columns use the injected comparer: the path sorter from Build or ordinal
 * comparison from BuildWithFastTextComparer. Size uses PositiveLongComparer and the date column
 * uses DateTime ordering. A descending sort negates every result, and an unset or unknown key
 * makes all nodes compare equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.WkStatus.Printers;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class PendingChangeInfoComparer : IComparer<PendingChangeInfo>
    {
        public static PendingChangeInfoComparer Build()
        {
            return new PendingChangeInfoComparer(PathHelper.GetPathSorter());
        }

        public static PendingChangeInfoComparer BuildWithFastTextComparer()
        {
            return new PendingChangeInfoComparer(StringComparer.Ordinal);
        }

        IComparer mNumericComparer = new PositiveLongComparer();

        string mKey;
        bool mbAscending;
        IComparer mTextComparer;

        PendingChangeInfoComparer(IComparer textComparer)
        {
            mTextComparer = textComparer;
        }

        /// <summary>
        /// Call this before sorting. The key is compared against localized column titles.
        /// </summary>
        public void SetupSorting(string key, bool bAscending)
        {
            mKey = key;
            mbAscending = bAscending;
        }

        public int Compare(PendingChangeInfo x, PendingChangeInfo y)
        {
            if (x == null || y == null)
                return x == y ? 0 : 1;

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetItemString(), y.GetItemString()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetStatusString(), y.GetStatusString()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return GetReturnValue(mNumericComparer.Compare(x.GetSize(), y.GetSize()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                // The operands are reversed, so an ascending sort puts the newest item first and a
                // descending sort puts the oldest first.
                return GetReturnValue(y.GetLastWriteTime().CompareTo(x.GetLastWriteTime()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetRepositorySpec(), y.GetRepositorySpec()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.ExtensionColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetExtension(), y.GetExtension()));
            }

            if (mKey == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                return GetReturnValue(mTextComparer.Compare(x.GetTypeString(), y.GetTypeString()));
            }

            return 0;
        }

        /// <summary>
        /// Negation flips the order when descending; for example, 1 becomes -1.
        /// </summary>
        int GetReturnValue(int value)
        {
            if (mbAscending)
                return value;
            return -value;
        }
    }
}
