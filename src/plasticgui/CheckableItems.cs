/*
 * Reads and sets the tri-state check marks of tree nodes of three kinds: plain checkable nodes,
 * categories and category groups. A category is true when all its changed nodes are checked, false
 * when none are, and null in between. A group is true when all its categories are fully checked,
 * false when none is checked or partly checked, and null otherwise. Counts walk the tree
 * recursively, and only nodes flagged as changed count toward a category's total.
 */
using System.Collections.Generic;

namespace PlasticGui
{
    public static class CheckableItems
    {
        public static void SetCheckedValue(IPlasticTreeNode node, bool isChecked)
        {
            // The checks are not exclusive: a node that implements more than one interface
            // receives every matching update.
            if (node is ICheckablePlasticTreeNode)
            {
                ((ICheckablePlasticTreeNode)node).UpdateCheckedState(isChecked);
            }
            if (node is ICheckablePlasticTreeCategory)
            {
                ((ICheckablePlasticTreeCategory)node).UpdateCheckedState(isChecked);
            }
            if (node is ICheckablePlasticTreeCategoryGroup)
            {
                ((ICheckablePlasticTreeCategoryGroup)node).UpdateCheckedState(isChecked);
            }
        }

        public static bool? GetIsCheckedValue(IPlasticTreeNode node)
        {
            if (node is ICheckablePlasticTreeNode)
            {
                return ((ICheckablePlasticTreeNode)node).IsChecked();
            }
            else if (node is ICheckablePlasticTreeCategory)
            {
                return GetIsCheckedValueForCategory((ICheckablePlasticTreeCategory)node);
            }

            // Any node that is neither a plain node nor a category is cast to a category group, so
            // other node types throw InvalidCastException.
            return GetIsCheckedValueForCategoryGroup(
                    (ICheckablePlasticTreeCategoryGroup)node);
        }

        public static bool? GetIsCheckedValueForCategory(ICheckablePlasticTreeCategory category)
        {
            int checkedItems = category.GetCheckedChangesCount();

            if (checkedItems == 0)
                return false;

            // For example, 2 of 3 changed nodes checked gives null (partial), and 3 of 3 gives
            // true.
            if (checkedItems == GetChangesCount(category))
                return true;

            return null;
        }

        public static int GetChangesCount(ICheckablePlasticTreeCategory category)
        {
            int returnValue = 0;

            foreach (ICheckablePlasticTreeNode node in category.GetChildren())
            {
                returnValue += GetChangesCount(node);
            }

            return returnValue;
        }

        public static int GetChangesCount(ICheckablePlasticTreeNode node)
        {
            // A node counts itself when it is changed, plus all changed descendants; an unchanged
            // folder adds 0, but its children still count.
            int returnValue = node.IsChangedNode() ? 1 : 0;

            // Leaves may return null children, which ends the recursion here.
            if (node.GetChildren() == null)
                return returnValue;

            foreach (ICheckablePlasticTreeNode childNode in node.GetChildren())
            {
                returnValue += GetChangesCount(childNode);
            }

            return returnValue;
        }

        public static bool? GetIsCheckedValueForCategoryGroup(ICheckablePlasticTreeCategoryGroup categoryGroup)
        {
            int checkedItems = categoryGroup.GetCheckedCategoriesCount();
            int partiallyCheckedItems = categoryGroup.GetPartiallyCheckedCategoriesCount();

            // An empty group has 0 of 0 categories checked and so reports true; partly checked
            // categories only keep the result from being false.
            if (checkedItems == categoryGroup.GetChildrenCount())
                return true;

            if (checkedItems == 0 && partiallyCheckedItems == 0)
                return false;

            return null;
        }

        public static bool GetIsPartiallyCheckedValue(IPlasticTreeNode node)
        {
            // Partial means the tri-state value is null.
            return !GetIsCheckedValue(node).HasValue;
        }

        public static int GetCheckedChildNodeCount(IEnumerable<IPlasticTreeNode> nodes)
        {
            if (nodes == null)
                return 0;

            int result = 0;

            foreach (IPlasticTreeNode node in nodes)
            {
                // Plain checkable nodes at this level add nothing; only categories and,
                // recursively, groups contribute.
                if (node is ICheckablePlasticTreeCategory)
                {
                    result += ((ICheckablePlasticTreeCategory)node).GetCheckedChangesCount();
                    continue;
                }

                if (node is ICheckablePlasticTreeCategoryGroup)
                {
                    result += GetCheckedChildNodeCount(
                            ((ICheckablePlasticTreeCategoryGroup)node).GetChildren());
                    continue;
                }
            }

            return result;
        }

        public static int GetTotalChildNodeCount(IEnumerable<IPlasticTreeNode> nodes)
        {
            if (nodes == null)
                return 0;

            int result = 0;

            foreach (IPlasticTreeNode node in nodes)
            {
                if (node is ICheckablePlasticTreeCategory)
                {
                    // Adds the category's direct child count, not the recursive changed-node count
                    // that GetChangesCount computes.
                    result += node.GetChildrenCount();
                    continue;
                }

                if (node is ICheckablePlasticTreeCategoryGroup)
                {
                    result += GetTotalChildNodeCount(
                            ((ICheckablePlasticTreeCategoryGroup)node).GetChildren());
                    continue;
                }
            }

            return result;
        }
    }
}
