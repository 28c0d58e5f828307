// Stand-in for WorkspaceTreeNode of the client core (Codice.Client.Commands.WkTree), which is not part of this project.
namespace Codice.Client.Commands.WkTree
{
    public class WorkspaceTreeNode
    {
    }
}
