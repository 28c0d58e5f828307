/*
 * Creates an empty file or a directory, notifies the pending-changes updater if one is given, then
 * refreshes the items view and selects the new path. GetAvailableName picks a free name for a new
 * item by adding a number.
 */
using System.Collections.Generic;
using System.IO;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class NewOperation
    {
        const int MAX_ATTEMPTS = 100;

        public static void NewFile(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            string filePath,
            PendingChangesUpdater pendingChangesUpdater)
        {
            if (string.IsNullOrEmpty(filePath))
                return;

            // File.Create truncates an existing file; Close releases the handle at once.
            File.Create(filePath).Close();

            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> paths = new List<string>();
            paths.Add(filePath);
            itemsView.RefreshAndSelect(paths);
        }

        public static void NewDirectory(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            string directoryPath,
            PendingChangesUpdater pendingChangesUpdater)
        {
            if (string.IsNullOrEmpty(directoryPath))
                return;

            // CreateDirectory does nothing if the directory already exists.
            Directory.CreateDirectory(directoryPath);

            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> paths = new List<string>();
            paths.Add(directoryPath);
            itemsView.RefreshAndSelect(paths);
        }

        public static string GetAvailableName(string parentPath, string name, bool isDirectory)
        {
            string result = name;
            int attempts = 1;
            // If "New" and "New (1)" exist, the result is "New (2)".
            while (IsExistingFSEntry(Path.Combine(parentPath, result), isDirectory))
            {
                // When "name (100)" is also taken, attempts is 101, so the loop breaks and returns
                // "name (100)" even though it exists.
                if (attempts > MAX_ATTEMPTS)
                    break;

                result = string.Format("{0} ({1})", name, attempts++);
            }

            return result;
        }

        static bool IsExistingFSEntry(string path, bool isDirectory)
        {
            // Only the requested kind is checked, so a file with the same name does not block a
            // new directory.
            if (isDirectory)
                return Directory.Exists(path);

            return File.Exists(path);
        }
    }
}
