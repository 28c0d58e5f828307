/*
 * Creates a new empty file or directory in the workspace explorer and selects it, and finds a free
 * name for such an item. NewFile and NewDirectory create the entry on disk, notify the
 * pending-changes updater if one is given, then refresh the explorer tree and select the new path.
 * GetAvailableName tries numbered variants of a name until one does not exist under the parent
 * folder.
 */
using System.IO;
using System.Collections.Generic;

using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public class NewOperation
    {
        public static void NewFile(
            ViewHost viewHost,
            IExplorerTreeRefreshableView explorerTree,
            string filePath,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            // A null or empty path means no file is created and the tree is not refreshed.
            if (string.IsNullOrEmpty(filePath))
                return;

            // File.Create returns an open stream, and Close releases it straight away so the new
            // empty file is not held open.
            File.Create(filePath).Close();

            // Pending changes are updated before the refresh so the new item can show up as a
            // change.
            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> names = new List<string>();
            names.Add(filePath);

            explorerTree.RefreshAndSelect(
                names, guiHelpEvents, guiHelp, helpPanel);
        }

        public static void NewDirectory(
            ViewHost viewHost,
            IExplorerTreeRefreshableView explorerTree,
            string directoryPath,
            GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp,
            IHelpPanel helpPanel,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            if (string.IsNullOrEmpty(directoryPath))
                return;

            // Directory.CreateDirectory also creates missing parent folders and does nothing if
            // the folder already exists.
            Directory.CreateDirectory(directoryPath);

            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> names = new List<string>();
            names.Add(directoryPath);

            explorerTree.RefreshAndSelect(
                names, guiHelpEvents, guiHelp, helpPanel);
        }

        /// <summary>
        /// Appends " (n)" to the original name, not to the previous candidate. For example, if "New
        /// folder" and "New folder (1)" exist, the result is "New folder (2)". After 100 numbered
        /// tries the loop stops and returns "name (100)" even if that name also exists.
        /// </summary>
        public static string GetAvailableName(
            string parentPath, string name, bool isDirectory)
        {
            string finalName = name;
            int attempts = 1;

            while (IsExistingFSEntry(Path.Combine(parentPath, finalName), isDirectory))
            {
                if (attempts > MAX_ATTEMPTS)
                    break;

                finalName = string.Format("{0} ({1})", name, attempts++);
            }

            return finalName;
        }

        static bool IsExistingFSEntry(string path, bool isDirectory)
        {
            // Only entries of the requested kind are checked, so a file with the candidate name
            // does not block a directory name, and the reverse.
            if (isDirectory)
                return Directory.Exists(path);

            return File.Exists(path);
        }

        const int MAX_ATTEMPTS = 100;
    }
}
