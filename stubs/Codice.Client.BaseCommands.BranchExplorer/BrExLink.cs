// Stand-in for BrExLink of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExLink
    {
        public BrExChangeset SourceChangeset;
        public BrExChangeset DestinationChangeset;
    }
}
