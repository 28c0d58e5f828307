/*
 * Models one node of the pending changes tree. A node either wraps a ChangeInfo (a changed node)
 * or only carries a display name. It holds its parent, the full child list and, while a non-empty
 * filter is applied, a filtered subset that most traversals use instead. Check state lives in a
 * PendingChangesViewCheckedStateManager addressed by ChangeInfo. Checking a node pushes the state
 * down to visible children, up through changed ancestors and into the nearest
 * PendingChangeCategory count. Column values are computed lazily and cached in fields, and the
 * tree key joins the item string with the parent's key.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.WkStatus.Printers;
using Codice.Client.Common;
using Codice.CM.Client.Differences.Graphic;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class PendingChangeInfo :
        IPendingChangesNode,
        ICheckablePlasticTreeNode,
        IPlasticTreeNode,
        IPlasticTreeNodeKey,
        Filter.IFilterableRow
    {
        public ChangeInfo ChangeInfo
        {
            get { return mChange; }
        }

        /// <summary>
        /// Free slot for callers; nothing in this class reads or writes it.
        /// </summary>
        public object Tag;

        /// <summary>
        /// Column strings for binding, computed through the same getters or printer calls that
        /// GetColumnText uses, so the getters' caching applies here too.
        /// </summary>
        public string Item { get { return GetItemString(); } }
        public string Status { get { return GetStatusString(); } }
        public string Extension { get { return GetExtension(); } }
        public string Size { get { return ChangeInfoPrinter.GetSizeString(mChange); } }
        public string DateModified { get { return GetDateModified(); } }
        public string Similarity { get { return GetSimilarity(); } }
        public string Repository { get { return GetRepositorySpec(); } }

        /// <summary>
        /// A node without a ChangeInfo is a grouping node built only with a name. It has no check
        /// state of its own and shows only its item text.
        /// </summary>
        public bool IsChangedNode()
        {
            return mChange != null;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetChildrenCount();
        }

        /// <summary>
        /// Sorts only the visible children in place (the filtered list while a filter is active),
        /// then recurses into them. Children hidden by the filter keep their previous order in
        /// mChildren.
        /// </summary>
        public void SortChildren(IComparer<PendingChangeInfo> comparer)
        {
            List<PendingChangeInfo> children = GetCurrentChildren();

            children.Sort(delegate (PendingChangeInfo x, PendingChangeInfo y)
            {
                return comparer.Compare(x, y);
            });

            foreach (PendingChangeInfo child in children)
                child.SortChildren(comparer);
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return GetCurrentChildren();
        }

        /// <summary>
        /// Unlike GetChildren, this returns every child regardless of the filter.
        /// </summary>
        IEnumerable<IPendingChangesNode> IPendingChangesNode.GetAllChildren()
        {
            return mChildren;
        }

        /// <summary>
        /// Visible children are updated first, and a grouping node stops after that. When the
        /// manager's Update returns false, the category count and ancestors are left untouched.
        /// Checking also marks changed ancestors, while unchecking leaves ancestors as they are.
        /// </summary>
        void ICheckablePlasticTreeNode.UpdateCheckedState(bool isChecked)
        {
            PendingChangeCategory pendingChangeCategory;

            foreach (PendingChangeInfo child in GetCurrentChildren())
                ((ICheckablePlasticTreeNode)child).UpdateCheckedState(isChecked);

            if (!IsChangedNode())
                return;

            if (!mCheckedStateManager.Update(mChange, isChecked))
                return;

            pendingChangeCategory = GetPendingChangeCategory();
            if (pendingChangeCategory != null)
                pendingChangeCategory.UpdateCheckedChangesCount(isChecked);

            if (isChecked)
                CheckParentChanges(pendingChangeCategory);
        }

        /// <summary>
        /// Returns a tri-state value. It is false when nothing in the visible subtree is checked
        /// and true when the checked count equals CheckableItems.GetChangesCount(this). Otherwise
        /// it is null (indeterminate); for example, 2 of 3 checked gives null.
        /// </summary>
        bool? ICheckablePlasticTreeNode.IsChecked()
        {
            int checkedChangesCount = GetCheckedChangesCount();

            if (checkedChangesCount == 0)
                return false;

            if (checkedChangesCount == CheckableItems.GetChangesCount(this))
                return true;

            return null;
        }

        bool ICheckablePlasticTreeNode.IsChangedNode()
        {
            return IsChangedNode();
        }

        /// <summary>
        /// Walks the whole subtree, including children hidden by the filter, and splits its changes
        /// into changes to act on and dependency candidates. Ignored changes, and private ones when
        /// bExcludePrivates is set, go in neither list. Only IsChecked() == false counts as
        /// unchecked, so a partly checked subtree (null) is treated as checked.
        /// </summary>
        public void GetCheckedChanges(
            bool bExcludePrivates,
            out List<ChangeInfo> changes,
            out List<ChangeInfo> dependenciesCandidates)
        {
            changes = new List<ChangeInfo>();
            dependenciesCandidates = new List<ChangeInfo>();

            // Visible changes are indexed once so each test in the loop is a hash lookup instead
            // of a list scan.
            HashSet<PendingChangeInfo> indexedCurrentChanges =
                new HashSet<PendingChangeInfo>(GetCurrentChanges());

            foreach (PendingChangeInfo change in GetAllChanges())
            {
                if (change.ChangeInfo == null)
                    continue;

                if (ChangeInfoType.IsIgnored(change.ChangeInfo))
                    continue;

                if (bExcludePrivates && ChangeInfoType.IsPrivate(change.ChangeInfo))
                    continue;

                if (((ICheckablePlasticTreeNode)change).IsChecked() == false)
                {
                    dependenciesCandidates.Add(change.ChangeInfo);
                    continue;
                }

                // This node's filtered list is null only while no filter is applied, so every
                // checked change is taken as is.
                if (mFilteredChildren == null)
                {
                    changes.Add(change.ChangeInfo);
                    continue;
                }

                if (indexedCurrentChanges.Contains(change))
                {
                    changes.Add(change.ChangeInfo);
                    continue;
                }

                // currentNode checked but filtered out changes in between
                // never checked in, that's why we added hem to dependenciesCandidates
                dependenciesCandidates.Add(change.ChangeInfo);
            }
        }

        /// <summary>
        /// Depth-first, pre-order list of the changed nodes reachable through visible children,
        /// with this node first if it is changed.
        /// </summary>
        public List<PendingChangeInfo> GetCurrentChanges()
        {
            List<PendingChangeInfo> result = new List<PendingChangeInfo>();

            if (IsChangedNode())
                result.Add(this);

            foreach (PendingChangeInfo child in GetCurrentChildren())
            {
                result.AddRange(child.GetCurrentChanges());
            }

            return result;
        }

        /// <summary>
        /// Same walk as GetCurrentChanges but through mChildren, so changes hidden by the filter
        /// are included.
        /// </summary>
        internal List<PendingChangeInfo> GetAllChanges()
        {
            List<PendingChangeInfo> result = new List<PendingChangeInfo>();

            if (IsChangedNode())
                result.Add(this);

            foreach (PendingChangeInfo child in mChildren)
            {
                result.AddRange(child.GetAllChanges());
            }

            return result;
        }

        /// <summary>
        /// Counts checked changes among visible descendants plus this node. A changed node also
        /// counts when any visible descendant is checked, even if its own stored value is false.
        /// For example, an unchecked change with two checked children yields 3.
        /// </summary>
        internal int GetCheckedChangesCount()
        {
            int count = 0;

            foreach (PendingChangeInfo child in GetCurrentChildren())
            {
                count += child.GetCheckedChangesCount();
            }

            if (!IsChangedNode())
                return count;

            if (mCheckedStateManager.GetCheckedValue(mChange) || count > 0)
                return count + 1;

            return count;
        }

        public int GetChildrenCount()
        {
            return GetCurrentChildren().Count;
        }

        /// <summary>
        /// Filters bottom-up: each child is filtered first, so it stays visible if it matches
        /// itself or still has visible children after its own filtering. An empty filter clears the
        /// filtered lists through the whole subtree, which restores the full children.
        /// </summary>
        public void ApplyFilter(
            Filter filter,
            List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                mFilteredChildren = null;
                foreach (PendingChangeInfo child in mChildren)
                    child.ApplyFilter(filter, columnNames);
                return;
            }

            mFilteredChildren = new List<PendingChangeInfo>();

            foreach (PendingChangeInfo child in mChildren)
            {
                child.ApplyFilter(filter, columnNames);

                if (child.GetChildrenCount() > 0 ||
                    child.MatchesFilter(filter, columnNames))
                    mFilteredChildren.Add(child);
            }
        }

        /// <summary>
        /// Returns the visible changes missing from indexedSelectedChanges, skipping ignored
        /// changes and, optionally, private ones. Unlike GetCheckedChanges, it ignores check state
        /// and never sees filtered-out nodes.
        /// </summary>
        public List<ChangeInfo> GetDependenciesCandidates(
            HashSet<ChangeInfo> indexedSelectedChanges,
            bool bExcludePrivates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (PendingChangeInfo change in GetCurrentChanges())
            {
                if (ChangeInfoType.IsIgnored(change.ChangeInfo))
                    continue;

                if (bExcludePrivates && ChangeInfoType.IsPrivate(change.ChangeInfo))
                    continue;

                if (!indexedSelectedChanges.Contains(change.ChangeInfo))
                    result.Add(change.ChangeInfo);
            }

            return result;
        }

        /// <summary>
        /// Climbs while the parent is a changed PendingChangeInfo, so the first grouping node or
        /// category ends the walk. It stops as soon as an ancestor's Update returns false, and each
        /// ancestor that is updated adds one to the category count.
        /// </summary>
        void CheckParentChanges(PendingChangeCategory pendingChangeCategory)
        {
            for (IPlasticTreeNode node = mParent; node is PendingChangeInfo && ((PendingChangeInfo)node).IsChangedNode(); node = node.GetParent())
            {
                if (!mCheckedStateManager.Update(((PendingChangeInfo)node).ChangeInfo, true))
                    return;

                if (pendingChangeCategory != null)
                    pendingChangeCategory.UpdateCheckedChangesCount(true);
            }
        }

        /// <summary>
        /// Returns the nearest PendingChangeCategory among the ancestors, or null when there is
        /// none.
        /// </summary>
        PendingChangeCategory GetPendingChangeCategory()
        {
            for (IPlasticTreeNode node = mParent; node != null; node = node.GetParent())
            {
                if (node is PendingChangeCategory)
                    return (PendingChangeCategory)node;
            }

            return null;
        }

        /// <summary>
        /// Replaces the children and drops any filtered view, so ApplyFilter must run again before
        /// a filter affects the new list.
        /// </summary>
        public void SetChildren(List<PendingChangeInfo> children)
        {
            mChildren = children;
            mFilteredChildren = null;
        }

        /// <summary>
        /// The key is computed once and cached. A parent that is neither a PendingChangeInfo nor a
        /// category contributes an empty key. For example, item "a.cs" under parent key "src:"
        /// gives "a.cs:src:".
        /// </summary>
        public string GetKey()
        {
            if (mKey != null)
                return mKey;

            string keyParent = string.Empty;

            if (mParent is PendingChangeInfo)
                keyParent = ((PendingChangeInfo)mParent).GetKey();
            else if (mParent is PendingChangeCategory)
                keyParent = ((PendingChangeCategory)mParent).GetKey();

            mKey = GetItemString() + ":" + keyParent;

            return mKey;
        }

        /// <summary>
        /// columnName is compared against localized column titles, so callers must pass the
        /// localized strings. The item column is answered for every node. Every other column, and
        /// any unknown name, gives an empty string for grouping nodes, and unknown names give an
        /// empty string everywhere.
        /// </summary>
        public string GetColumnText(string columnName)
        {
            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.ItemColumn))
                return GetItemString();

            if (!IsChangedNode())
                return string.Empty;

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.StatusColumn))
                return GetStatusString();

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.SizeColumn))
                return ChangeInfoPrinter.GetSizeString(mChange);

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.ExtensionColumn))
                return GetExtension();

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.TypeColumn))
                return GetTypeString();

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.DateModifiedColumn))
                return GetDateModified();

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.SimilarityColumn))
                return GetSimilarity();

            if (columnName == PlasticLocalization.GetString(
                PlasticLocalization.Name.RepositoryColumn))
                return GetRepositorySpec();

            return string.Empty;
        }

        /// <summary>
        /// A non-empty name takes priority over the change's path description, which is computed
        /// once and cached.
        /// </summary>
        public string GetItemString()
        {
            if (!string.IsNullOrEmpty(mName))
                return mName;

            if (string.IsNullOrEmpty(mItemString))
                mItemString = ChangeInfoView.GetPathDescription(mWkPath, mChange);

            return mItemString;
        }

        /// <summary>
        /// Name-only nodes have no move colours and return null. A boolean flag marks the cache
        /// instead of a null check, so a null result is also cached until ResetMovedColors.
        /// </summary>
        public List<ColorInsideLineTextRegion> GetMovedColors()
        {
            if (!string.IsNullOrEmpty(mName))
                return null;

            if (mMovedColorsCalculated)
                return mMovedColors;

            mMovedColors = ChangeInfoView.GetColorsForMoved(mWkPath, mChange);
            mMovedColorsCalculated = true;
            return mMovedColors;
        }

        public void ResetMovedColors()
        {
            mMovedColorsCalculated = false;
        }

        public string GetStatusString()
        {
            if (!IsChangedNode())
                return string.Empty;

            if (string.IsNullOrEmpty(mStatusString))
                mStatusString = ChangeInfoView.GetStatusString(mChange);

            return mStatusString;
        }

        public long GetSize()
        {
            if (!IsChangedNode())
                return 0;

            // A value of -1 marks the size as not yet computed.
            if (mSize == -1)
                mSize = ChangeInfoPrinter.GetSize(mChange);

            return mSize;
        }

        public string GetTypeString()
        {
            if (!IsChangedNode())
                return string.Empty;

            if (string.IsNullOrEmpty(mTypeString))
                mTypeString = ChangeInfoType.GetType(mChange);

            return mTypeString;
        }

        public string GetExtension()
        {
            if (!IsChangedNode())
                return string.Empty;

            return mChange.GetExtension();
        }

        public DateTime GetLastWriteTime()
        {
            if (!IsChangedNode())
                return DateTime.MinValue;

            // DateTime.MinValue doubles as the not-computed marker, so a MinValue result from the
            // printer is fetched again on every call.
            if (mDateModified.Equals(DateTime.MinValue))
                mDateModified = ChangeInfoPrinter.GetLastWriteTime(mChange);

            return mDateModified;
        }

        public string GetRepositorySpec()
        {
            if (!IsChangedNode())
                return string.Empty;

            if (string.IsNullOrEmpty(mRepositorySpec))
                mRepositorySpec = mChange.RepositorySpec.ToDisplayString();

            return mRepositorySpec;
        }

        /// <summary>
        /// Falls back to matching the full change path, so a change can match even when none of its
        /// column texts do. Grouping nodes match only on columns.
        /// </summary>
        public bool MatchesFilter(
            Filter filter,
            List<string> columnNames)
        {
            if (filter.IsMatch(this, columnNames))
                return true;

            if (!IsChangedNode())
                return false;

            return filter.MatchFull(mChange.Path);
        }

        List<PendingChangeInfo> GetCurrentChildren()
        {
            if (mFilteredChildren != null)
                return mFilteredChildren;
            else
                return mChildren;
        }

        string GetDateModified()
        {
            // Relative time first, then the absolute timestamp from DateTime.ToString() in
            // parentheses.
            return string.Format("{0} ({1})",
                Time.GetTimeAgoString(GetLastWriteTime()),
                GetLastWriteTime().ToString());
        }

        string GetSimilarity()
        {
            // Only changes that include RenameModify show a similarity.
            if (!ChangeTypesOperator.ContainsAny(mChange.ChangeTypes, ChangeTypes.RenameModify))
                return string.Empty;

            // SimilarityPerUnit is a fraction, scaled by 100 and shown with at most two decimals;
            // for example, 0.8567 gives "85.67%".
            return string.Format("{0:#.##}%", mChange.SimilarityPerUnit * 100);
        }

        bool mMovedColorsCalculated = false;
        long mSize = -1;
        DateTime mDateModified = DateTime.MinValue;

        List<PendingChangeInfo> mChildren = new List<PendingChangeInfo>();
        /// <summary>
        /// Null while no filter is applied; otherwise the visible subset of mChildren.
        /// </summary>
        List<PendingChangeInfo> mFilteredChildren;

        /// <summary>
        /// These fields are lazily filled caches, where null or empty means not yet computed.
        /// </summary>
        string mKey;
        string mItemString;
        List<ColorInsideLineTextRegion> mMovedColors;
        string mStatusString;
        string mTypeString;
        string mRepositorySpec;

        /// <summary>
        /// Holds check state addressed by ChangeInfo; nodes given the same manager share check
        /// state.
        /// </summary>
        readonly PendingChangesViewCheckedStateManager mCheckedStateManager;
        readonly string mName;
        readonly ChangeInfo mChange;
        readonly IPlasticTreeNode mParent;
        readonly string mWkPath;

        /// <summary>
        /// changeInfo may be null for a grouping node, in which case name supplies the item text.
        /// </summary>
        public PendingChangeInfo(
            string wkPath,
            IPlasticTreeNode parent,
            ChangeInfo changeInfo,
            string name,
            PendingChangesViewCheckedStateManager checkedStateManager)
        {
            mWkPath = wkPath;
            mParent = parent;
            mChange = changeInfo;
            mName = name;
            mCheckedStateManager = checkedStateManager;
        }
    }
}
