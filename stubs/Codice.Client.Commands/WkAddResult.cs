// Stand-in for WkAddResult of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public class WkAddResult
    {
        public Codice.Client.BaseCommands.AddWorkspaceTreeNode[] AddWkTreeNode;
        public string AfterTriggerMessage;
    }
}
