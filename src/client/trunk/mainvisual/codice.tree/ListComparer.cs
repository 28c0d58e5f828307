/*
 * Compares lists of T without regard to order, matching items through Equals. Each lookup is a
 * linear scan, so comparing two lists is quadratic in their length. A null list is treated as
 * holding no items.
 */
using System.Collections.Generic;

namespace Codice.Tree
{
    public static class ListComparer<T>
    {
        /// <summary>
        /// Equal counts plus every source item appearing in the destination. How many times an item
        /// repeats is not checked.
        /// </summary>
        public static bool AreEqual(List<T> srcList, List<T> dstList)
        {
            if (srcList == null && dstList == null)
                return true;

            if (srcList == null || dstList == null)
                return false;

            if (!srcList.Count.Equals(dstList.Count))
                return false;

            foreach (T item in srcList)
            {
                if (!Contains(dstList, item))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Counts the items in each list that are missing from the other. For example, [a,b,c]
        /// against [b,c,d] gives 1 + 1 = 2. A null list contributes the other list's full count.
        /// </summary>
        public static int GetNumberOfChanges(List<T> srcList, List<T> dstList)
        {
            if (srcList == null && dstList == null)
                return 0;

            if (srcList == null)
                return dstList.Count;

            if (dstList == null)
                return srcList.Count;

            return GetNumberOfChangesOneWay(srcList, dstList) +
                GetNumberOfChangesOneWay(dstList, srcList);
        }

        /// <summary>
        /// Returns the larger of the two counts, with a null or empty list yielding the other
        /// list's count.
        /// </summary>
        public static int GetMaxNumber(List<T> srcList, List<T> dstList)
        {
            if (srcList == null && dstList == null)
                return 0;

            if (srcList == null ||
                srcList.Count == 0)
                return dstList.Count;

            if (dstList == null ||
                dstList.Count == 0)
                return srcList.Count;

            if (srcList.Count > dstList.Count)
                return srcList.Count;

            return dstList.Count;
        }

        static bool Contains(List<T> list, T itemToFind)
        {
            foreach (T item in list)
            {
                if (!item.Equals(itemToFind))
                    continue;

                return true;
            }

            return false;
        }

        static int GetNumberOfChangesOneWay(List<T> srcList, List<T> dstList)
        {
            int result = 0;
            foreach (T item in srcList)
            {
                if (Contains(dstList, item))
                    continue;

                result++;
            }

            return result;
        }
    }
}
