// Stand-in for UpdateNotifier of the client core (Codice.Client.BaseCommands): the progress of an update (the
// stand-in operations report no stages, so there is no stage message).
namespace Codice.Client.BaseCommands
{
    public class UpdateNotifier : Codice.Client.Commands.ICmdNotifier
    {
        public string GetNotificationMessage()
        {
            return string.Empty;
        }
    }
}
