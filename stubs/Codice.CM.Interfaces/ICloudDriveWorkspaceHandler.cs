// Stand-in for ICloudDriveWorkspaceHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface ICloudDriveWorkspaceHandler
    {
        List<WorkspaceInfo> GetCloudDriveWorkspaceList();
    }
}
