// Stand-in for CloudWorkspaceList of the client core (Codice.CM.Common.Workspaces), which is not part of this project.
namespace Codice.CM.Common.Workspaces
{
    public class CloudWorkspaceList
    {
        public System.Collections.IEnumerable Workspaces;
    }
}
