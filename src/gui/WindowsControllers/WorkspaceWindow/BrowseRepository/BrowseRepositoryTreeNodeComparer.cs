/*
 * Adapts BrowseRepositoryViewComparer to IComparer<BrowseRepositoryTreeNode> by passing each
 * wrapper's TreeNode and repository spec through. The sort column is fixed by the key given at
 * construction.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class BrowseRepositoryTreeNodeComparer : IComparer<BrowseRepositoryTreeNode>
    {
        public BrowseRepositoryTreeNodeComparer(string key)
        {
            mComparer = new BrowseRepositoryViewComparer(key);
        }

        int IComparer<BrowseRepositoryTreeNode>.Compare(
            BrowseRepositoryTreeNode x, BrowseRepositoryTreeNode y)
        {
            return mComparer.Compare(x.Node, x.RepSpec, y.Node, y.RepSpec);
        }

        BrowseRepositoryViewComparer mComparer;
    }
}
