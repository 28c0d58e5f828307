// Stand-in for SubmoduleInfo of the client core (Codice.Client.BaseCommands.Submodules), which is not part of this project.
namespace Codice.Client.BaseCommands.Submodules
{
    public class SubmoduleInfo
    {
    }
}
