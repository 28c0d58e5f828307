// Stand-in for AddWorkspaceTreeNode of the client core (Codice.Client.BaseCommands): an added item under the folder it was added in.
using Codice.Client.Commands.WkTree;

namespace Codice.Client.BaseCommands
{
    public class AddWorkspaceTreeNode
    {
        public WorkspaceTreeNode Node;
        public string RootPath;
    }
}
