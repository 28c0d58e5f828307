// Stand-in for UpdateNotifier of the client core (Codice.Client.BaseCommands): the progress of an update (the
// stage message is the last stage a command notified).
namespace Codice.Client.BaseCommands
{
    public class UpdateNotifier : Codice.Client.Commands.ICmdNotifier
    {
        public string GetNotificationMessage()
        {
            return mMessage ?? string.Empty;
        }

        public void SetNotificationMessage(string message)
        {
            mMessage = message;
        }

        string mMessage;
    }
}
