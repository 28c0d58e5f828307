// Stand-in for LayoutMode of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout): how the branch explorer lays out branches.
namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public enum LayoutMode
    {
        Vertical,
        Horizontal
    }
}
