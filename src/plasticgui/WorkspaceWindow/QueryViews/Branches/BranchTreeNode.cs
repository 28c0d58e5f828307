/*
 * Builds a filterable tree of branches. Each node wraps a BranchInfo and keeps its full child list
 * plus an optional filtered list. ApplyFilter recomputes the filtered lists recursively from the
 * node it is called on. GetChildren and GetChildrenCount read the filtered list when one exists
 * and the full list otherwise. Filtering keeps any child that still has visible descendants; a
 * child with none is kept only when it matches the text filter and both selections.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchTreeNode : IPlasticTreeNode, Filter.IFilterableRow
    {
        public BranchInfo BranchInfo
        {
            get { return mBranchInfo; }
        }

        public string ShortBranchName
        {
            get
            {
                // Cached on first read; an empty result is recomputed on every read.
                if (string.IsNullOrEmpty(mShortBranchName))
                    mShortBranchName = mBranchInfo.GetShortBranchName();
                return mShortBranchName;
            }
        }

        public BranchTreeNode(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            IPlasticTreeNode parent)
        {
            mRepSpec = repSpec;
            mBranchInfo = branchInfo;
            mParent = parent;
        }

        public void ApplyFilter(
            Filter filter,
            List<string> columnNames,
            HashSet<long> branchSelection,
            HashSet<SEID> userSelection)
        {
            // With no filter and no selections, the filtered list is dropped at every level, which
            // restores the full tree.
            if ((filter == null || filter.IsEmpty) && branchSelection == null && userSelection == null)
            {
                mFilteredChildren = null;

                foreach (BranchTreeNode child in mChildren)
                {
                    child.ApplyFilter(filter, columnNames, null, null);
                }

                return;
            }

            // A node without children keeps mFilteredChildren null, so its count stays 0.
            if (mChildren == null || mChildren.Count == 0)
                return;

            mFilteredChildren = new List<IPlasticTreeNode>();

            foreach (BranchTreeNode child in mChildren)
            {
                child.ApplyFilter(filter, columnNames, branchSelection, userSelection);

                // A child with visible descendants is kept even if it does not match itself.
                // Example: if P has child C that fails the filter but C's child G matches, C's
                // filtered list holds G, so C stays under P.
                if (child.GetChildrenCount() > 0)
                {
                    mFilteredChildren.Add(child);
                    continue;
                }

                if (filter != null && !filter.IsMatch(child, columnNames))
                    continue;

                // Selections compare the branch id and the owner; a null selection means no
                // restriction.
                if (branchSelection != null && !branchSelection.Contains(child.BranchInfo.Id))
                    continue;

                if (userSelection != null && !userSelection.Contains(child.BranchInfo.Owner))
                    continue;

                mFilteredChildren.Add(child);
            }
        }

        public void AddChild(BranchTreeNode child)
        {
            mChildren.Add(child);
        }

        public int GetChildrenCount()
        {
            // A null mFilteredChildren means unfiltered, while an empty list means every child was
            // filtered out.
            return mFilteredChildren != null ? mFilteredChildren.Count : mChildren.Count;
        }

        public IPlasticTreeNode GetParent()
        {
            return mParent;
        }

        public IEnumerable<IPlasticTreeNode> GetChildren()
        {
            return mFilteredChildren != null ? mFilteredChildren : mChildren;
        }

        string Filter.IFilterableRow.GetColumnText(string columnName)
        {
            return RepObjectInfoView.GetColumnText(mRepSpec, mBranchInfo, columnName);
        }

        public RepositorySpec RepositorySpec
        {
            get { return mRepSpec; }
        }

        private readonly RepositorySpec mRepSpec;
        readonly BranchInfo mBranchInfo;

        /// <summary>
        /// Children are added only through AddChild, so each is a BranchTreeNode, which the casts
        /// in ApplyFilter rely on.
        /// </summary>
        readonly List<IPlasticTreeNode> mChildren = new List<IPlasticTreeNode>();
        readonly IPlasticTreeNode mParent;
        List<IPlasticTreeNode> mFilteredChildren;

        string mShortBranchName;
    }
}
