// Stand-in for UpdateNotifier of the client core (Codice.Client.BaseCommands): the progress of an update.
namespace Codice.Client.BaseCommands
{
    public class UpdateNotifier : Codice.Client.Commands.ICmdNotifier
    {
    }
}
