// Stand-in for PendingChangesBeforeSwitchAction of the client core (Codice.Client.Commands), which is not part of this project.
namespace Codice.Client.Commands
{
    public static class PendingChangesBeforeSwitchAction
    {
        public enum Action
        {
            None,
            Shelve,
            Bring,
            Cancel
        }
    }
}
