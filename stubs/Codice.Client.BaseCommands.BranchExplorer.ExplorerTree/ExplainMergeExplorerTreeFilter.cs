// Stand-in for ExplainMergeExplorerTreeFilter of the client core (Codice.Client.BaseCommands.BranchExplorer.ExplorerTree), which is not part of this project.
namespace Codice.Client.BaseCommands.BranchExplorer.ExplorerTree
{
    public class ExplainMergeExplorerTreeFilter
    {
    }
}
