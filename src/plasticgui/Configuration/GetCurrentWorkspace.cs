/*
 * Finds the current workspace by trying, in order, the GUI configuration's current workspace path,
 * the client configuration's current workspace, and finally the first standard workspace in the
 * workspaces store. Each source is used only if it yields a workspace, and null is returned when
 * all three fail.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using Codice.Utils;

namespace PlasticGui.Configuration
{
    public static class GetCurrentWorkspace
    {
        /// <summary>
        /// Sets a static override that PathFromConfig returns from then on, skipping all lookup;
        /// passing null restores the normal lookup.
        /// </summary>
        public static void InitPathForTesting(string configPath)
        {
            mConfigPath = configPath;
        }

        public static string PathFromConfig()
        {
            if (mConfigPath != null)
                return mConfigPath;

            WorkspaceInfo wkInfo = InfoFromConfig();
            if (wkInfo == null)
                return null;

            return wkInfo.ClientPath;
        }

        public static WorkspaceInfo InfoFromConfig()
        {
            WorkspaceInfo result = GetWorkspaceInfo(
                PlasticGuiConfig.Get().Configuration.CurrentWorkspace);
            if (result != null)
                return result;

            result = GetWorkspaceInfo(
                Codice.Client.Common.ClientConfig.Get().GetCurrentWorkspace());
            if (result != null)
                return result;

            // Reached only when neither configured path resolved to a workspace. An empty store
            // makes the method return null.
            List<WorkspaceInfo> workspaces = GetWorkspaces();

            if (workspaces.Count == 0)
                return null;

            return workspaces[0];
        }

        static WorkspaceInfo GetWorkspaceInfo(string wkPath)
        {
            // A null or empty path short-circuits to null, so the caller falls through to the next
            // source without calling the API.
            if (string.IsNullOrEmpty(wkPath))
                return null;

            return Plastic.API.GetWorkspaceFromPath(wkPath);
        }

        static List<WorkspaceInfo> GetWorkspaces()
        {
            return WorkspaceDataStore.Get().GetWorkspaces(
                ConfigFileLocation.GetConfigFilePath("plastic.workspaces"),
                WorkspaceConfigFile.GetInsideWkConfigPath,
                WorkspaceInfo.WorkspaceType.Standard);
        }

        static string mConfigPath;
    }
}
