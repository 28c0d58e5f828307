// Stand-in for ChangeListConstants of the client core (Codice.Client.BaseCommands.Changelist), which is not part of this project.
namespace Codice.Client.BaseCommands.Changelist
{
    public static class ChangeListConstants
    {
        public static readonly string[] ReservedNames = new string[] { "Default", "Hidden Changes" };
    }
}
