/*
 * Provides two non-generic IComparer implementations for sorting. BranchComparer orders branch
 * info objects by Name using the culture-sensitive default of string.Compare. PositiveLongComparer
 * orders longs ascending but moves negative values to the end.
 */
using System;
using System.Collections;

using Codice.CM.Common;

namespace PlasticGui
{   
    public class BranchComparer : IComparer
    {
        public int Compare(
            Object x, 
            Object y)
        {
            BranchInfo a = (BranchInfo)x;
            BranchInfo b = (BranchInfo)y;

            if (a == null && b == null)
                return 0;

            if (a == null || b == null)
                return 1;

            return string.Compare(a.Name, b.Name);
        }
    }

    public class PositiveLongComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            long a = (long)x;
            long b = (long)y;

            // Negative values are equal to each other and greater than any non-negative value, so
            // [5, -1, 2] sorts as 2, 5, -1.
            if (a < 0 && b < 0)
                return 0;

            if (a < 0)
                return 1;

            if (b < 0)
                return -1;

            if (a < b)
                return -1;

            if (a > b)
                return 1;

            return 0;
        }
    }
}
