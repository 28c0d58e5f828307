// Stand-in for SelectorContent of the client core (Codice.Client.Commands): the tree a selector loads.
using Codice.CM.Common.Tree;

namespace Codice.Client.Commands
{
    public class SelectorContent : TreeContent
    {
        public SelectorContent(TreeNode tree)
        {
            Tree = tree;
        }

        public readonly TreeNode Tree;
    }
}
