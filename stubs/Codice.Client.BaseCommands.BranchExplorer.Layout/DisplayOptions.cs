// Stand-in for DisplayOptions of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class DisplayOptions
    {
    }
}
