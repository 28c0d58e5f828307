/*
 * Finds where the workspace UI settings are read from, at two levels: a local file for each
 * workspace and a global file for each repository. Both lookups use one shared override name set
 * through SetConfigFile. Without it, each lookup tries a fixed list of candidate names and takes
 * the first one that exists on disk. The local lookup always returns a path, while the global
 * lookup returns an empty string when it finds nothing or fails.
 */
using System.IO;

using Codice.Client.BaseCommands.Config;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Configuration
{
    public static class WorkspaceUIConfigurationPath
    {
        /// <summary>
        /// Stores the override name used by both lookups; a null or empty value brings back the
        /// default search in each.
        /// </summary>
        public static void SetConfigFile(string file)
        {
            mConfigFile = file;
        }

        internal static string GetLocalWorkspaceUIConfigFilePath(WorkspaceInfo wkInfo)
        {
            // An override skips every existence check, so its path is returned even if no file is
            // there.
            if (!string.IsNullOrEmpty(mConfigFile))
            {
                return WorkspaceConfigFile.GetWkConfigFile(
                    wkInfo, mConfigFile);
            }

            // Without an override, the order is: workspace "plastic.workspaceui", then workspace
            // "plastic.branchexplorer", then the legacy file in the global config location; the
            // first that exists wins.
            string wkConfigFile = WorkspaceConfigFile.GetWkConfigFile(
                wkInfo, "plastic.workspaceui");

            if (File.Exists(wkConfigFile))
                return wkConfigFile;

            wkConfigFile = WorkspaceConfigFile.GetWkConfigFile(
                wkInfo, "plastic.branchexplorer");

            if (File.Exists(wkConfigFile))
                return wkConfigFile;

            // The legacy names differ only by extension: ".cfg" on Windows and ".conf" elsewhere.
            string legacyGlobalConfigFile = PlatformIdentifier.IsWindows() ?
                    "branchexplorer.cfg"
                    :
                    "branchexplorer.conf";

            wkConfigFile = ConfigFileLocation.GetConfigFilePath(
                legacyGlobalConfigFile);

            if (File.Exists(wkConfigFile))
                return wkConfigFile;

            // No candidate exists, so the workspace "plastic.workspaceui" path is returned anyway,
            // even though it may not exist yet.
            wkConfigFile = WorkspaceConfigFile.GetWkConfigFile(
                wkInfo, "plastic.workspaceui");

            mLog.DebugFormat(
                "Retrieved {0} as the Workspace UI local configuration file",
                wkConfigFile);

            return wkConfigFile;
        }

        public static string GetGlobalWorkspaceUIConfigFilePath(
            IGlobalConfig globalConfig,
            IWorkspaceTreeHandler wkTreeHandler,
            WorkspaceInfo wkInfo)
        {
            try
            {
                RepositorySpec repSpec = wkTreeHandler.GetRepositoryFromPath(
                    wkInfo, wkInfo.ClientPath).GetRepSpec();

                string wkConfigFile;

                // With an override, only that name is tried; otherwise every name in the
                // configured list is tried in array order.
                string[] configFileNames = string.IsNullOrEmpty(mConfigFile) ?
                    ConfigurationKeys.BREX_ALL_CONFIG_FILES :
                    new[] { mConfigFile };

                if (SearchForGlobalConfigFilesInOrder(
                    globalConfig, repSpec, configFileNames, out wkConfigFile))
                {
                    LogResult(wkConfigFile, wkInfo);
                    return wkConfigFile;
                }

                mLog.DebugFormat(
                    "Could not find any Workspace UI global configuration file");

                return string.Empty;
            }
            catch (System.Exception e)
            {
                // Any failure, including resolving the repository, is logged and returned as the
                // same empty string used for "not found", so callers cannot tell the two apart.
                mLog.ErrorFormat(
                    "Could not get the global Workspace UI config file path: {0}",
                    e.Message);
                mLog.DebugFormat(e.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true with the first candidate path that exists, so array order is the priority;
        /// an empty array gives false and an empty path.
        /// </summary>
        static bool SearchForGlobalConfigFilesInOrder(
            IGlobalConfig globalConfig,
            RepositorySpec repSpec,
            string[] configFileNames,
            out string filePath)
        {
            foreach (string configFileName in configFileNames)
            {
                filePath = globalConfig.GetGlobalConfigFileNameForRepository(
                    repSpec, string.Empty, configFileName, true);

                if (File.Exists(filePath))
                    return true;
            }

            filePath = string.Empty;
            return false;
        }

        static void LogResult(string path, WorkspaceInfo wkInfo)
        {
            mLog.DebugFormat(
                "Found '{0}' as the global Workspace UI configuration file for workspace '{1}'",
                path, wkInfo.ClientPath);
        }

        static readonly ILog mLog = LogManager.GetLogger("WorkspaceUI");

        private static string mConfigFile;
    }
}
