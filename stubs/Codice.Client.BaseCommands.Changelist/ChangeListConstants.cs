// Stand-in for ChangeListConstants of the client core (Codice.Client.BaseCommands.Changelist): names the user can't give a changelist.
namespace Codice.Client.BaseCommands.Changelist
{
    public static class ChangeListConstants
    {
        public static readonly string[] ReservedNames = new string[] { "Default", "Hidden Changes" };
    }
}
