// Stand-in for LinkDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): a merge link of the layout.
namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class LinkDrawInfo : ObjectDrawInfo
    {
    }
}
