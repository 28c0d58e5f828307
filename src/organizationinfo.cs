/*
 * Describes an organization a user can work against: its name, display name, server and kind.
 * Every property except GenesisOrganizationId is fixed at construction. Local is a shared preset
 * for the local server, using the localized local-server text for both names and "local" as the
 * server.
 */
namespace PlasticGui.WorkspaceWindow.Home
{
    public class OrganizationInfo
    {
        public static readonly OrganizationInfo Local = new OrganizationInfo(
            PlasticLocalization.GetString(PlasticLocalization.Name.LocalServer),
            PlasticLocalization.GetString(PlasticLocalization.Name.LocalServer),
            "local",
            OrganizationType.LocalServer);

        public enum OrganizationType
        {
            Cloud,
            Unity,
            LocalServer
        }

        public string OrganizationName { get; private set; }
        public string DisplayName { get; private set; }
        public OrganizationType Type { get; private set; }
        public string Server { get; private set; }

        public string GenesisOrganizationId { get; set; }

        public OrganizationInfo(
            string organizationName,
            string displayName,
            string server,
            OrganizationType type)
        {
            OrganizationName = organizationName;
            DisplayName = displayName;
            Server = server;
            Type = type;
        }
    }
}
