// Stand-in for ICloudWorkspaceHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Workspaces;

namespace Codice.CM.Interfaces
{
    public interface ICloudWorkspaceHandler
    {
        RepId CreateWorkspace(string name);

        void ShareWorkspace(RepId repId, string empty, List<SEID> collaborators, string message);

        void DeleteWorkspaceShare(RepId repId, List<SEID> collaborators, string message);

        CloudWorkspaceList ListWorkspaces(ListCloudWorkspacesOptions options, int offset, int limit);

        void DeleteWorkspace(RepId repId);
    }
}
