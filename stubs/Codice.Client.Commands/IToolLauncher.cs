// Stand-in for IToolLauncher of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public interface IToolLauncher
    {
    }
}
