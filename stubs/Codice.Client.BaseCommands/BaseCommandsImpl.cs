// Stand-in for the product's client core (Codice.Client.BaseCommands): the client commands.
namespace Codice.Client.BaseCommands
{
    public class BaseCommandsImpl
    {
    }
}
