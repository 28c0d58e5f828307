/*
 * Represents one changelist as a root node in the pending changes tree, holding its child nodes
 * and an optional filtered subset of them. SetChanges replaces the children and drops any filter,
 * and ApplyFilter rebuilds the subset. GetCurrentChildren returns the subset when it exists and
 * the full list otherwise, so counting, sorting, collecting changes and setting the checked state
 * all see only what the filter leaves. The key and header text are fixed at construction from the
 * ChangeListInfo. The checked and partially checked counts read the full child list instead.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public class ChangelistNode :
        IPendingChangesNode,
        ICheckablePlasticTreeCategoryGroup,
        IPlasticTreeNode,
        IPlasticTreeNodeKey
    {
        public ChangeListInfo ChangelistInfo { get { return mChangelistInfo; } }

        public string GetKey()
        {
            return mKey;
        }

        public ChangelistNode(ChangeListInfo changelistInfo)
        {
            mChangelistInfo = changelistInfo;
            // The key joins the enum member name and the changelist name. For example, a
            // user-defined changelist "Docs" gets "UserDefined:Docs", so two changelists with the
            // same name but different types get different keys.
            mKey = changelistInfo.Type.ToString() + ":" + changelistInfo.Name;
            mHeaderText = changelistInfo.Name;

            // The description is appended only when it is not null or empty, giving "Name -
            // Description".
            if (!string.IsNullOrEmpty(changelistInfo.Description))
                mHeaderText += " - " + changelistInfo.Description;
        }

        public void SetChanges(List<IPendingChangesNode> changes)
        {
            mChildren = changes;
            // Dropping the filtered list means the new children show unfiltered until ApplyFilter
            // runs again.
            mFilteredChildren = null;
        }

        int IPendingChangesNode.GetChildrenCount()
        {
            return GetCurrentChildren().Count;
        }

        void IPendingChangesNode.SortChildren(IComparer<PendingChangeInfo> comparer)
        {
            List<IPendingChangesNode> currentChildren = GetCurrentChildren();

            // Only the first child is tested. When it is a PendingChangeInfo, the whole list is
            // sorted with every child cast to PendingChangeInfo, so the list is expected to hold
            // only that type.
            if (ChildrenArePendingChanges(currentChildren))
            {
                currentChildren.Sort((IPendingChangesNode a, IPendingChangesNode b) =>
                    comparer.Compare((PendingChangeInfo)a, (PendingChangeInfo)b));
            }

            // Recursion runs whether or not this level was sorted, so nested groups get sorted
            // too.
            foreach (IPendingChangesNode node in currentChildren)
            {
                node.SortChildren(comparer);
            }
        }

        void IPendingChangesNode.ApplyFilter(Filter filter, List<string> columnNames)
        {
            // An empty filter removes the local subset, and each child is still told about it so
            // it can clear its own filter.
            if (filter.IsEmpty)
            {
                mFilteredChildren = null;
                foreach (IPendingChangesNode node in mChildren)
                {
                    node.ApplyFilter(filter, columnNames);
                }
            }
            else
            {
                mFilteredChildren = new List<IPendingChangesNode>();
                foreach (IPendingChangesNode node in mChildren)
                {
                    node.ApplyFilter(filter, columnNames);
                    // Each child filters itself first. A group child is kept when anything below
                    // it survives, while a leaf is kept only through MatchesFilter.
                    if (node.GetChildrenCount() > 0 || MatchesFilter(node, filter, columnNames))
                        mFilteredChildren.Add(node);
                }
            }
        }

        bool MatchesFilter(IPendingChangesNode pendingChangesNode, Filter filter, List<string> columnNames)
        {
            // Only PendingChangeInfo leaves can match on their own. Any other node survives only
            // through its filtered child count.
            if (pendingChangesNode is PendingChangeInfo)
                return ((PendingChangeInfo)pendingChangesNode).MatchesFilter(filter, columnNames);

            // Not supported yet, hide anything that is not in the conditions above
            return false;
        }

        List<PendingChangeInfo> IPendingChangesNode.GetCurrentChanges()
        {
            List<PendingChangeInfo> result = new List<PendingChangeInfo>();

            foreach (IPendingChangesNode node in GetCurrentChildren())
            {
                result.AddRange(node.GetCurrentChanges());
            }

            return result;
        }

        List<ChangeInfo> IPendingChangesNode.GetDependenciesCandidates(
            HashSet<ChangeInfo> indexedSelectedChanges, bool bExcludePrivates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (IPendingChangesNode node in GetCurrentChildren())
            {
                result.AddRange(node.GetDependenciesCandidates(indexedSelectedChanges, bExcludePrivates));
            }

            return result;
        }

        void IPendingChangesNode.GetCheckedChanges(
            bool bExcludePrivates, out List<ChangeInfo> changes, out List<ChangeInfo> dependenciesCandidates)
        {
            changes = new List<ChangeInfo>();
            dependenciesCandidates = new List<ChangeInfo>();

            foreach (IPendingChangesNode node in GetCurrentChildren())
            {
                List<ChangeInfo> nodeChanges;
                List<ChangeInfo> nodeDependenciesCandidates;
                node.GetCheckedChanges(bExcludePrivates, out nodeChanges, out nodeDependenciesCandidates);

                changes.AddRange(nodeChanges);
                dependenciesCandidates.AddRange(nodeDependenciesCandidates);
            }
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return new List<IPlasticTreeNode>(GetCurrentChildren().Cast<IPlasticTreeNode>());
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetCurrentChildren().Count;
        }

        IEnumerable<IPendingChangesNode> IPendingChangesNode.GetAllChildren()
        {
            // Returns the unfiltered list, unlike the other child accessors.
            return mChildren;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            // A changelist node has no parent because it sits at the top of the tree.
            return null;
        }

        string ICheckablePlasticTreeCategoryGroup.GetHeaderText()
        {
            return mHeaderText;
        }

        int ICheckablePlasticTreeCategoryGroup.GetCheckedCategoriesCount()
        {
            // Counts over mChildren, so children hidden by the filter still count. Only values
            // equal to true are counted.
            return mChildren.Count(c => CheckableItems.GetIsCheckedValue(c) == true);
        }

        int ICheckablePlasticTreeCategoryGroup.GetPartiallyCheckedCategoriesCount()
        {
            int result = 0;

            foreach (IPlasticTreeNode node in mChildren)
            {
                if (CheckableItems.GetIsPartiallyCheckedValue(node))
                    result++;
            }

            return result;
        }

        void ICheckablePlasticTreeCategoryGroup.UpdateCheckedState(bool isChecked)
        {
            foreach (IPlasticTreeNode node in GetCurrentChildren())
            {
                // Checking or unchecking the changelist changes only the children visible under
                // the current filter.
                CheckableItems.SetCheckedValue(node, isChecked);
            }
        }

        List<IPendingChangesNode> GetCurrentChildren()
        {
            if (mFilteredChildren != null)
                return mFilteredChildren;

            return mChildren;
        }

        static bool ChildrenArePendingChanges(List<IPendingChangesNode> children)
        {
            // An empty list counts as not holding pending changes, so nothing is sorted at this
            // level.
            return children.Count > 0 && children[0] is PendingChangeInfo;
        }

        List<IPendingChangesNode> mChildren;
        List<IPendingChangesNode> mFilteredChildren;

        readonly string mKey;
        readonly string mHeaderText;
        readonly ChangeListInfo mChangelistInfo;
    }
}
