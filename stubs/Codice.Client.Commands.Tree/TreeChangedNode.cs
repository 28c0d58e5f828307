// Stand-in for TreeChangedNode of the client core (Codice.Client.Commands.Tree), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.Commands.Tree
{
    public class TreeChangedNode
    {
        public HashSet<string> ChangedPaths = new HashSet<string>();
    }
}
