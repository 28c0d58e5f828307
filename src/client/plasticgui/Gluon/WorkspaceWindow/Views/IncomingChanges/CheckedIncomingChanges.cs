/*
 * Reads the check boxes of an incoming changes tree. Get collects the checked changes, and
 * HasConflicts reports whether any checked change is a conflict. A null tree gives an empty list
 * or false.
 */
using System.Collections.Generic;

using PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public static class CheckedIncomingChanges
    {
        public static List<PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo> Get(IncomingChangesTree tree)
        {
            List<PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo> checkedChanges = new List<PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo>();

            if (tree == null)
                return checkedChanges;

            // The result keeps the tree's order, category by category, and includes checked
            // changes of every category type, conflicts included.
            foreach (IncomingChangeCategory category in tree.GetNodes())
            {
                foreach (PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo change in category.GetChanges())
                {
                    // Unchecked changes are skipped. The check state is read through
                    // ICheckablePlasticTreeNode, the interface each change is cast to.
                    if (((ICheckablePlasticTreeNode)change).IsChecked() == false)
                        continue;

                    checkedChanges.Add(change);
                }
            }

            return checkedChanges;
        }

        public static bool HasConflicts(IncomingChangesTree tree)
        {
            if (tree == null)
                return false;

            foreach (IncomingChangeCategory category in tree.GetNodes())
            {
                // Only Conflicted categories are inspected, and the first checked change found
                // ends the search with true.
                if (category.CategoryType != IncomingChangeCategory.Type.Conflicted)
                    continue;

                foreach (PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges.IncomingChangeInfo change in category.GetChanges())
                {
                    if (((ICheckablePlasticTreeNode)change).IsChecked() == false)
                        continue;

                    return true;
                }
            }

            return false;
        }
    }
}
