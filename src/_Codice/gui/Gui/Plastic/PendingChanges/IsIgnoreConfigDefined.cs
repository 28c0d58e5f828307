/*
 * Tells whether an ignore.conf file exists, either directly in a workspace directory or at the
 * location the global configuration gives for that workspace.
 */
using System.IO;

using Codice.Client.BaseCommands.Config;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class IsIgnoreConfigDefined
    {
        public static bool InWorkspace(string wkPath)
        {
            string ignoreConfigFile = Path.Combine(wkPath, "ignore.conf");
            return File.Exists(ignoreConfigFile);
        }

        public static bool InGlobalConfig(WorkspaceInfo wkInfo)
        {
            IGlobalConfig globalConfig = Codice.Client.BaseCommands.Config.GlobalConfig.Instance;

            // Without a global configuration instance, or when it returns no file name, the answer
            // is false and the disk is not checked.
            if (globalConfig == null)
                return false;

            string ignoreConfigFile = globalConfig.GetGlobalConfigFileNameForWorkspace(
                wkInfo, "workspacetree", "ignore.conf", true);

            if (string.IsNullOrEmpty(ignoreConfigFile))
                return false;

            return File.Exists(ignoreConfigFile);
        }
    }
}
