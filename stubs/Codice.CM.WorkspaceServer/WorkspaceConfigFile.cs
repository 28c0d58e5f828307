// Stand-in for WorkspaceConfigFile of the workspace server (Codice.CM.WorkspaceServer): where a workspace keeps its metadata.
using System.IO;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceConfigFile
    {
        public static string GetInsideWkConfigPath(string wkPath)
        {
            return Path.Combine(wkPath, WorkspaceStore.METADATA_FOLDER);
        }
    }
}
