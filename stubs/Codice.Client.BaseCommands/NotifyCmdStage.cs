// Stand-in for NotifyCmdStage of the client core (Codice.Client.BaseCommands): tells the notifier of a command which
// stage it is in.
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public static class NotifyCmdStage
    {
        public static void Notify(
            ICmdNotifier notifier, string path, BaseCommandsLocalization.Name stage, object[] args)
        {
            UpdateNotifier updateNotifier = notifier as UpdateNotifier;

            if (updateNotifier == null)
                return;

            updateNotifier.SetNotificationMessage(
                BaseCommandsLocalization.GetString(stage) + " " + string.Join(" ", args));
        }
    }
}
