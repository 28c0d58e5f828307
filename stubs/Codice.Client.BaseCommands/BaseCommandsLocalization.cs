// Stand-in for BaseCommandsLocalization of the client core (Codice.Client.BaseCommands): texts of the client commands.
namespace Codice.Client.BaseCommands
{
    public static class BaseCommandsLocalization
    {
        public enum Name
        {
            Granted,
            Locked,
            CherryPickingChangeset
        }

        public static string GetString(Name name)
        {
            return name.ToString();
        }
    }
}
