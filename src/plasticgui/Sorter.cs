/*
 * Stable merge sort that returns a sorted copy, except that an array of fewer than two items is
 * returned itself.
 */
using System.Collections.Generic;

namespace PlasticGui
{
    public static class Sorter
    {
        public static T[] MergeSort<T>(T[] items, IComparer<T> comparer)
        {
            if (items.Length < 2)
                return items;

            int half = items.Length / 2;
            T[] left = MergeSort(items[..half], comparer);
            T[] right = MergeSort(items[half..], comparer);

            T[] result = new T[items.Length];
            int l = 0;
            int r = 0;
            for (int i = 0; i < result.Length; i++)
            {
                // Ties take the left item, which keeps equal items in input order; once one side
                // runs out, the other side fills the rest.
                bool takeLeft = r == right.Length ||
                    (l < left.Length && comparer.Compare(left[l], right[r]) <= 0);
                result[i] = takeLeft ? left[l++] : right[r++];
            }
            return result;
        }
    }
}
