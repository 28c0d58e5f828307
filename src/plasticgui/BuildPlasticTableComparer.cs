/*
 * Builds typed comparers for table columns by pairing a non-generic comparer with a function that
 * extracts the field from each row. Build picks the comparer from the column type, and
 * BuildSeidComparer uses one bound to a server. BuildStringComparer also supplies an ordinal
 * comparer that callers can switch on for faster sorting. The nested Comparer applies whichever
 * comparer is active to the two extracted fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.Client.Common;

namespace PlasticGui
{
    public static class BuildPlasticTableComparer<T>
    {
        public static IComparer<T> Build(
            PlasticTableColumn.Type type,
            Func<T, object> getField)
        {
            IComparer comparer = null;

            switch (type)
            {
                // String columns use the path sorter, not a plain string comparison.
                case PlasticTableColumn.Type.String:
                    comparer = PathHelper.GetPathSorter();
                    break;
                case PlasticTableColumn.Type.Date:
                    comparer = new DateTimeComparer();
                    break;
                case PlasticTableColumn.Type.Number:
                    comparer = new PositiveLongComparer();
                    break;
                case PlasticTableColumn.Type.RepositoryName:
                    comparer = new RepositoryNameComparer();
                    break;
                case PlasticTableColumn.Type.SecurityMember:
                    comparer = new SecurityMemberComparer();
                    break;
                case PlasticTableColumn.Type.ConfigurationItem:
                    comparer = new ConfigurationTreeNodeItemComparer();
                    break;
                case PlasticTableColumn.Type.ConfigurationStatus:
                    comparer = new ConfigurationTreeNodeStatusComparer();
                    break;
            }

            // No fast comparer is given here, so EnableFastComparison has no effect on comparers
            // built by Build.
            return new Comparer<T>(comparer, getField);
        }

        public static IComparer<T> BuildSeidComparer(
            string server,
            Func<T, object> getField)
        {
            return new Comparer<T>(new SeidComparer(server), getField);
        }

        public static IComparer<T> BuildStringComparer(
            Func<T, object> getField)
        {
            IComparer comparer = PathHelper.GetPathSorter();
            // Ordinal comparison compares raw char values, so "B" sorts before "a".
            IComparer fastComparer = StringComparer.Ordinal;

            return new Comparer<T>(comparer, fastComparer, getField);
        }

        public class Comparer<TC> : IComparer<TC>
        {
            public bool IsFastComparisonEnabled()
            {
                return mIsFastComparisonEnabled;
            }

            public bool SupportsFastComparison()
            {
                return mFastComparer != null;
            }

            /// <summary>
            /// Ignored without effect when no fast comparer exists; SupportsFastComparison tells
            /// callers whether switching will take effect.
            /// </summary>
            public void EnableFastComparison()
            {
                if (mFastComparer == null)
                    return;

                mIsFastComparisonEnabled = true;
            }

            public void DisableFastComparison()
            {
                mIsFastComparisonEnabled = false;
            }

            /// <summary>
            /// The flag is read on every call, so toggling it during a sort would mix the two
            /// orderings within that sort.
            /// </summary>
            int IComparer<TC>.Compare(TC x, TC y)
            {
                if (mIsFastComparisonEnabled)
                    return mFastComparer.Compare(mGetField(x), mGetField(y));

                return mComparer.Compare(mGetField(x), mGetField(y));
            }

            internal Comparer(
                IComparer comparer,
                Func<TC, object> getField)
            {
                mComparer = comparer;
                mGetField = getField;
            }

            internal Comparer(
                IComparer comparer,
                IComparer fastComparer,
                Func<TC, object> getField)
            {
                mComparer = comparer;
                mFastComparer = fastComparer;
                mGetField = getField;
            }

            /// <summary>
            /// Per-instance state: once enabled, the same comparer stays fast for every later sort
            /// until it is disabled.
            /// </summary>
            bool mIsFastComparisonEnabled;
            readonly Func<TC, object> mGetField;

            readonly IComparer mFastComparer;
            readonly IComparer mComparer;
        }
    }
}
