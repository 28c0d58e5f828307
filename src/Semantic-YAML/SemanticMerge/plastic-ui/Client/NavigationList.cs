/*
 * Back and forward history held as a list with a cursor that starts at -1. NavigateBack and
 * NavigateForward move the cursor without bounds checks, so callers must check CanNavigateBack or
 * CanNavigateForward first.
 */
using System.Collections.Generic;

namespace Codice.CM.Client.Gui
{
    public class NavigationList<T>
    {
        public bool CanNavigateBack()
        {
            return mCurrent > 0;
        }

        public bool CanNavigateForward()
        {
            return mCurrent < mHistory.Count - 1;
        }

        public T NavigateBack()
        {
            mCurrent--;
            return mHistory[mCurrent];
        }

        public T NavigateForward()
        {
            mCurrent++;
            return mHistory[mCurrent];
        }

        public void AddHistory(T item)
        {
            // Drops the entries after the cursor. With A, B, C after going back to B, adding D
            // leaves A, B, D. On the first call the cursor is -1, so RemoveRange(0, 0) removes
            // nothing.
            mHistory.RemoveRange(mCurrent + 1, mHistory.Count - mCurrent - 1);
            mHistory.Add(item);
            mCurrent = mHistory.Count - 1;
        }

        readonly List<T> mHistory = new List<T>();
        int mCurrent = -1;
    }
}
