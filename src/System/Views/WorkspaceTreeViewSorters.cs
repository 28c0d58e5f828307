/*
 * Non-generic comparers for sorting tree nodes by size, time or changeset, and branches by date.
 * Each one puts a null argument before a non-null one and treats two nulls as equal. It then casts
 * both arguments to the expected type, so any other type throws InvalidCastException. The branch
 * comparer reverses its arguments so the newest branch comes first; the others sort in ascending
 * order.
 */
using System;
using System.Collections;

using Codice.CM.Common;
using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views
{
    public class ConfigurationTreeNodeSizeComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            ConfigurationTreeNode xNode = (ConfigurationTreeNode)x;
            ConfigurationTreeNode yNode = (ConfigurationTreeNode)y;

            // Sizes are compared directly rather than subtracted, because a difference between two
            // longs could overflow an int result.
            return LongComparer.Compare(xNode.GetSize(), yNode.GetSize());
        }
    }

    public class ConfigurationTreeNodeDateComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            ConfigurationTreeNode xNode = (ConfigurationTreeNode)x;
            ConfigurationTreeNode yNode = (ConfigurationTreeNode)y;

            // The revision's UTC time is used when there is one; otherwise the node's own
            // Timestamp is used.
            DateTime xTimestamp = (xNode.RevInfo != null) ? xNode.RevInfo.UtcTimeStamp : xNode.Timestamp;
            DateTime yTimestamp = (yNode.RevInfo != null) ? yNode.RevInfo.UtcTimeStamp : yNode.Timestamp;

            return xTimestamp.CompareTo(yTimestamp);
        }
    }

    public class ConfigurationTreeNodeChangesetComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            ConfigurationTreeNode xNode = (ConfigurationTreeNode)x;
            ConfigurationTreeNode yNode = (ConfigurationTreeNode)y;

            // Nodes without revision info sort before any node that has one, and two such nodes
            // count as equal.
            if (xNode.RevInfo == null && yNode.RevInfo == null)
                return 0;

            if (xNode.RevInfo == null)
                return -1;

            if (yNode.RevInfo == null)
                return 1;

            return LongComparer.Compare(xNode.RevInfo.Changeset, yNode.RevInfo.Changeset);
        }
    }

    public class LongComparer
    {
        /// <summary>
        /// Returns only -1, 0 or 1, so the sign stays correct for any pair, e.g. (long.MinValue, 1)
        /// gives -1.
        /// </summary>
        public static int Compare(long x, long y)
        {
            if (x == y)
                return 0;

            return (x < y) ? -1 : 1;
        }
    }

    public class BranchInfoDateComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            BranchInfo xBranch = (BranchInfo)x;
            BranchInfo yBranch = (BranchInfo)y;

            DateTime xTimestamp = xBranch.LocalTimeStamp;

            // The arguments are reversed here: if x is from day 2 and y from day 1, the result is
            // -1, so the newer branch x comes first.
            return yBranch.LocalTimeStamp.CompareTo(xTimestamp);
        }
    }
}
