// Stand-in for TreeNode of the client core (Codice.CM.Common.Tree), which is not part of this project.
using System.Collections.Generic;

namespace Codice.CM.Common.Tree
{
    public class TreeNode
    {
        public Dictionary<string, RevisionInfo> RevisionsByPath = new Dictionary<string, RevisionInfo>();
    }
}
