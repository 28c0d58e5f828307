/*
 * Persists the recent-workspaces order as a configuration section that maps each workspace id to
 * its position. It rebuilds the ordered list by matching the stored ids against the workspaces
 * currently available. Reading first migrates a legacy plain-text file, one id per line, into the
 * section and then deletes that file. Ids that do not parse, or that match no available workspace,
 * are dropped on both paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public static class RecentWorkspacesStorage
    {
        public static void WriteWorkspacesToFile(List<WorkspaceInfo> workspaces)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(
                PlasticGuiConfig.GetConfigFile(), RECENT_WORKSPACES_SECTION);

            section.Clear();

            int pos = 0;
            foreach (WorkspaceInfo workspace in workspaces)
            {
                // The key is the id text and the value is its zero-based position, so the first
                // workspace is stored with 0.
                section.SetInt(workspace.Id.ToString(), pos++);
            }
        }

        public static List<WorkspaceInfo> ReadWorkspacesFromFile(
            List<WorkspaceInfo> availableWorkspaces)
        {
            // Runs before reading, so a migrated legacy list is already in the section.
            UpgradeLegacyConfigFile(availableWorkspaces);

            ConfigurationSection section = ConfigurationManager.GetSection(
                PlasticGuiConfig.GetConfigFile(), RECENT_WORKSPACES_SECTION);

            SortedDictionary<int, WorkspaceInfo> result = new SortedDictionary<int, WorkspaceInfo>();

            foreach(string wkId in section.GetKeys ())
            {
                // A key for which GetInt returns the default -1 is skipped.
                int order = section.GetInt(wkId, -1);

                if (order == -1)
                    continue;

                WorkspaceInfo wk = FindWorkspace(wkId, availableWorkspaces);

                if (wk == null)
                    continue;

                // The sorted dictionary orders by stored position, so for orders 2 and 0 the
                // order-0 workspace comes out first. Add throws on a repeated order.
                result.Add(order, wk);
            }

            return result.Values.ToList();
        }

        static WorkspaceInfo FindWorkspace(string line, List<WorkspaceInfo> availableWorkspaces)
        {
            try
            {
                Guid wkId;
                // Unparsable text, such as a blank legacy line, gives null instead of throwing.
                if (!Guid.TryParse(line, out wkId))
                    return null;

                foreach (WorkspaceInfo wk in availableWorkspaces)
                {
                    if (wkId.Equals(wk.Id))
                        return wk;
                }

                return null;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Can't find workspace from line [{0}]: {1}", line, ex.Message);
                mLog.DebugFormat(ex.StackTrace);

                return null;
            }
        }

        static void UpgradeLegacyConfigFile(List<WorkspaceInfo> availableWorkspaces)
        {
            try
            {
                string storageFile = Codice.Utils.ConfigFileLocation.GetConfigFilePath(
                    RECENT_WORKSPACES_FILE);

                // Without a legacy file there is nothing to migrate, so this is a no-op on every
                // read after the first successful upgrade.
                if (!File.Exists(storageFile))
                    return;

                WriteWorkspacesToFile(
                    ReadLegacyWorkspacesFromFile(storageFile, availableWorkspaces));

                // The file is deleted only after its contents were written. If any step throws,
                // the error is logged, the file stays, and the upgrade is tried again on the next
                // read.
                BaseServices.DeleteFile(storageFile);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat(
                    "Could not upgrade legacy {0} file: {1}",
                    RECENT_WORKSPACES_FILE, ex.Message);
                mLog.DebugFormat(ex.StackTrace);
            }
        }

        static List<WorkspaceInfo> ReadLegacyWorkspacesFromFile(
            string storageFile, List<WorkspaceInfo> availableWorkspaces)
        {
            List<WorkspaceInfo> result = new List<WorkspaceInfo>();

            using (StreamReader reader = new StreamReader(storageFile))
            {
                string line;

                while ((line = reader.ReadLine()) != null)
                {
                    WorkspaceInfo wk = FindWorkspace(line, availableWorkspaces);
                    if (wk == null)
                        continue;

                    result.Add(wk);
                }

                return result;
            }
        }

        const string RECENT_WORKSPACES_SECTION = "RecentWorkspaces";
        const string RECENT_WORKSPACES_FILE = "recentworkspaces.conf";
        static readonly ILog mLog = LogManager.GetLogger("RecentWorkspacesStorage");
    }
}
