/*
 * Returns the server string for the column whose identifier equals the localized server column
 * title, and empty text for any other column.
 */
namespace PlasticGui.WorkspaceWindow.Replication
{
    public static class ServerInfoView
    {
        public static string GetColumnText(string columnIdentifier, string server)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ServerColumn))
                return server;

            return string.Empty;
        }
    }
}
