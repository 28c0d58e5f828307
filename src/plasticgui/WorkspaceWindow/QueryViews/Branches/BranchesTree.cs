/*
 * Holds a flat list of branch nodes and exposes a filtered view of it as an IPlasticTree. Two
 * filter sources are combined. IPlasticTree.Filter supplies the text filter and column names, and
 * ApplyDisplayFilter supplies branch-id and owner selections; each entry point stores its own part
 * and then reapplies both. When nothing filters, mFilteredNodes is null, and GetNodesCount and
 * GetNodes fall back to the full list.
 */
using System.Collections.Generic;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchesTree : IPlasticTree
    {
        public BranchesTree(List<BranchTreeNode> nodes)
        {
            mNodes = nodes;
        }

        public int GetNodesCount()
        {
            if (mFilteredNodes != null)
                return mFilteredNodes.Count;

            return mNodes.Count;
        }

        public IEnumerable<IPlasticTreeNode> GetNodes()
        {
            if (mFilteredNodes != null)
                return ToIEnumerable(mFilteredNodes);

            return ToIEnumerable(mNodes);
        }

        public void ApplyDisplayFilter(List<long> branchSelection, List<SEID> userSelection)
        {
            // The lists are copied into sets for Contains lookups. A null list removes that
            // restriction, while an empty list gives an empty set that rejects every childless
            // node.
            mBranchSelection = branchSelection == null ?
                null : new HashSet<long>(branchSelection);

            mUserSelection = userSelection == null ?
                null : new HashSet<SEID>(userSelection);

            Filter(mFilter, mColumnNames, mBranchSelection, mUserSelection);
        }

        /// <summary>
        /// The text filter is stored so a later ApplyDisplayFilter call can reapply it along with
        /// the new selections.
        /// </summary>
        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
            mFilter = filter;
            mColumnNames = columnNames;
            Filter(filter, columnNames, mBranchSelection, mUserSelection);
        }

        void Filter(Filter filter, List<string> columnNames,
            HashSet<long> branchSelection,
            HashSet<SEID> userSelection)
        {
            // With no active criterion, the filtered list is dropped, but each node still gets
            // ApplyFilter with null selections so its own state is reset as well.
            if ((filter == null || filter.IsEmpty)
                && branchSelection == null && userSelection == null)
            {
                mFilteredNodes = null;

                foreach (BranchTreeNode node in mNodes)
                {
                    node.ApplyFilter(filter, columnNames, null, null);
                }
                return;
            }

            mFilteredNodes = new List<BranchTreeNode>();

            foreach (BranchTreeNode node in mNodes)
            {
                node.ApplyFilter(filter, columnNames, branchSelection, userSelection);

                // only add node if it matches the filter or any of its
                // children does
                if (node.GetChildrenCount() > 0)
                {
                    mFilteredNodes.Add(node);
                    continue;
                }

                // The remaining checks apply only to childless nodes. A node is dropped by the
                // first of text match, branch id or owner that rejects it, and is kept only if all
                // pass.
                if (filter != null && !filter.IsMatch(node, columnNames))
                {
                    continue;
                }

                if (branchSelection != null && !branchSelection.Contains(node.BranchInfo.Id))
                {
                    continue;
                }

                if (userSelection != null && !userSelection.Contains(node.BranchInfo.Owner))
                {
                    continue;
                }

                mFilteredNodes.Add(node);
            }
        }

        /// <summary>
        /// Enumerates lazily over the list reference passed in, so the result reads whichever list
        /// GetNodes selected at the time of the call.
        /// </summary>
        IEnumerable<IPlasticTreeNode> ToIEnumerable(List<BranchTreeNode> nodes)
        {
            foreach (BranchTreeNode node in nodes)
                yield return node;
        }

        Filter mFilter;
        List<string> mColumnNames;
        HashSet<long> mBranchSelection;
        HashSet<SEID> mUserSelection;

        readonly List<BranchTreeNode> mNodes;
        List<BranchTreeNode> mFilteredNodes;
    }
}
