// Stand-in for WorkspaceConfigFile of the workspace server (Codice.CM.WorkspaceServer): configuration files kept in a workspace's metadata folder.
using System.IO;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceConfigFile
    {
        public static string GetWkConfigFile(WorkspaceInfo wkInfo, string fileName)
        {
            return Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, fileName);
        }
    }
}
