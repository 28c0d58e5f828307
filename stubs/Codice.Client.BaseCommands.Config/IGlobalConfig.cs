// Stand-in for IGlobalConfig of the client core (Codice.Client.BaseCommands.Config), which is not part of this project.
namespace Codice.Client.BaseCommands.Config
{
    public interface IGlobalConfig
    {
    }
}
