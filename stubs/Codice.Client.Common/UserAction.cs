// Stand-in for UserAction of the client core (Codice.Client.Common): the pending-changes-on-switch setting.
namespace Codice.Client.Common
{
    public enum UserAction
    {
        Ask,
        Shelve,
        BringChanges,
        Interrupt
    }
}
