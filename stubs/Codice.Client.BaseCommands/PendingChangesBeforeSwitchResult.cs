// Stand-in for PendingChangesBeforeSwitchResult of the client core (Codice.Client.BaseCommands): whether a switch goes on,
// and the shelve holding the pending changes to bring to the switched workspace.
namespace Codice.Client.BaseCommands
{
    public class PendingChangesBeforeSwitchResult
    {
        public static readonly PendingChangesBeforeSwitchResult SwitchAllowed =
            new PendingChangesBeforeSwitchResult(true, false, -1);

        public static readonly PendingChangesBeforeSwitchResult SwitchNotAllowed =
            new PendingChangesBeforeSwitchResult(false, false, -1);

        public bool IsOperationAllowed { get; private set; }
        public bool BringPendingChanges { get; private set; }
        public long ShelvesetId { get; private set; }

        public PendingChangesBeforeSwitchResult(
            bool isOperationAllowed, bool bringPendingChanges, long shelvesetId)
        {
            IsOperationAllowed = isOperationAllowed;
            BringPendingChanges = bringPendingChanges;
            ShelvesetId = shelvesetId;
        }
    }
}
