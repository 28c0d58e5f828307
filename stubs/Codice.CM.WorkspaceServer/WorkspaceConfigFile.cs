// Stand-in for WorkspaceConfigFile of the workspace server (Codice.CM.WorkspaceServer): where a workspace keeps its metadata and configuration files.
using System.IO;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceConfigFile
    {
        public static string GetWkConfigFile(WorkspaceInfo wkInfo, string fileName)
        {
            return Path.Combine(GetInsideWkConfigPath(wkInfo.ClientPath), fileName);
        }

        public static string GetInsideWkConfigPath(string wkPath)
        {
            return Path.Combine(wkPath, WorkspaceStore.METADATA_FOLDER);
        }
    }
}
