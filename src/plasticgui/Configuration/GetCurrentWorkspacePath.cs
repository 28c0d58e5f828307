/*
 * Picks the workspace path the GUI starts with. A test override wins if set. Otherwise it tries
 * the GUI config's current workspace, then the client config's, then the first workspace in the
 * data store, and returns null when there are none. The configured paths are used only when they
 * are non-empty and Plastic.API resolves a workspace from them.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.WorkspaceServer;
using Codice.CM.Common;

namespace PlasticGui.Configuration
{
    public static class GetCurrentWorkspacePath
    {
        /// <summary>
        /// Passing null restores the normal lookup.
        /// </summary>
        public static void InitForTesting(string configPath)
        {
            mConfigPath = configPath;
        }

        public static string FromConfig()
        {
            if (mConfigPath != null)
                return mConfigPath;

            string currentWorkspace = PlasticGuiConfig.Get().Configuration.CurrentWorkspace;
            if (IsValidWorkspace(currentWorkspace))
                return currentWorkspace;

            currentWorkspace = ClientConfig.Get().GetCurrentWorkspace();
            if (IsValidWorkspace(currentWorkspace))
                return currentWorkspace;

            List<WorkspaceInfo> wkInfos = WorkspaceDataStore.Get().GetWorkspaces();

            if (wkInfos.Count == 0)
                return null;

            return wkInfos[0].ClientPath;
        }

        static bool IsValidWorkspace(string wkPath)
        {
            if (String.IsNullOrEmpty(wkPath))
                return false;

            return Plastic.API.GetWorkspaceFromPath(wkPath) != null;
        }

        static string mConfigPath;
    }
}
