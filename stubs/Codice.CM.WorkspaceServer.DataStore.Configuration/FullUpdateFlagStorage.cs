// Stand-in for FullUpdateFlagStorage of the workspace server (Codice.CM.WorkspaceServer.DataStore.Configuration): a
// workspace asked to load everything has `plastic.fullupdate` in its .plastic folder.
using System.IO;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.Configuration
{
    public static class FullUpdateFlagStorage
    {
        public static bool IsEnabled(WorkspaceInfo wkInfo)
        {
            return File.Exists(Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, "plastic.fullupdate"));
        }
    }
}
