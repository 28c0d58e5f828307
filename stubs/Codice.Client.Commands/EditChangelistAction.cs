// Stand-in for EditChangelistAction of the client core (Codice.Client.Commands): what a changelist edit changes.
namespace Codice.Client.Commands
{
    public enum EditChangelistAction
    {
        Name,
        Description,
        Persistence
    }
}
