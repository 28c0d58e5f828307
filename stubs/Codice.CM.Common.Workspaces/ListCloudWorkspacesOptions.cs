// Stand-in for ListCloudWorkspacesOptions of the client core (Codice.CM.Common.Workspaces), which is not part of this project.
namespace Codice.CM.Common.Workspaces
{
    public enum ListCloudWorkspacesOptions
    {
        Shared
    }
}
