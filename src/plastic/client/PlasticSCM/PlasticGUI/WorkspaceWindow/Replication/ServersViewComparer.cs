/*
 * Orders server names without regard to case, using the invariant culture, and reverses the result
 * for descending order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public class ServersViewComparer : IComparer<string>
    {
        public ServersViewComparer(string key, bool bAscending)
        {
            mKey = key;
            mbAscending = bAscending;
        }

        public int Compare(string x, string y)
        {
            return GetReturnValue(mTextComparer.Compare(x, y));
        }

        /// <summary>
        /// Negating the result flips the order: "alpha" against "Beta" compares below zero when
        /// ascending and above zero when descending.
        /// </summary>
        int GetReturnValue(int value)
        {
            if (mbAscending)
                return value;

            return -value;
        }

        string mKey;
        bool mbAscending;
        IComparer mTextComparer = new CaseInsensitiveComparer(
            CultureInfo.InvariantCulture);
    }
}
