// Stand-in for GameUITreeContent of the client core (Codice.Client.Common.Tree), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace Codice.Client.Common.Tree
{
    public class GameUITreeContent
    {
        public RepositoryInfo RootRepInfo;
        public TreeNode Tree;
    }
}
