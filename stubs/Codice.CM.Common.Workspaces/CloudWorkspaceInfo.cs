// Stand-in for CloudWorkspaceInfo of the client core (Codice.CM.Common.Workspaces), which is not part of this project.
using System.Collections.Generic;

namespace Codice.CM.Common.Workspaces
{
    public class CloudWorkspaceInfo
    {
        public RepositoryInfo WorkspaceRepository;

        public List<WorkspaceShareInfo> Shares;
    }
}
