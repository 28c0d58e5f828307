// Stand-in for WorkspaceShareInfo of the client core (Codice.CM.Common.Workspaces), which is not part of this project.
namespace Codice.CM.Common.Workspaces
{
    public class WorkspaceShareInfo
    {
        public SEID Collaborator;
    }
}
