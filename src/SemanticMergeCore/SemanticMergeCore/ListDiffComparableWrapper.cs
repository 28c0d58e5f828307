/*
 * Adapts any IList<T> to IDiffComparable so a list can be fed to the diff engine element by
 * element. Size and NumElements both report the list's Count.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Client.Differences;

namespace Codice.CM.SemanticMerge
{
    internal class ListDiffComparableWrapper<T> : IDiffComparable
    {
        internal ListDiffComparableWrapper(IList<T> list)
        {
            mList = list;
        }

        public int Size
        {
            get
            {
                return mList.Count;
            }
        }

        public int NumElements
        {
            get
            {
                return mList.Count;
            }
        }

        public object GetElement(int index)
        {
            return mList[index];
        }

        public bool Equals(IDiffComparable comp)
        {
            ListDiffComparableWrapper<T> another = comp as ListDiffComparableWrapper<T>;
            if (another == null)
                return false;

            // Equality uses the wrapped list's own Equals. For List<T> that is reference identity,
            // so two wrappers over different lists with equal contents are not equal.
            return mList.Equals(another.mList);
        }

        IList<T> mList;
    }
}
