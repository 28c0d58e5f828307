/*
 * Detects whether a workspace holds a folder with both Assets and ProjectSettings directories,
 * searching breadth-first from the workspace root. IsUnityWorkspace first reuses a stored result
 * from events while it is fresh and returns false for empty workspaces. Otherwise it computes the
 * answer and stores it with the given timestamp. IsUnityFolder is also used by other condition
 * classes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.Help.Conditions
{
    public static partial class UnityConditions
    {
        public static bool IsUnityWorkspace(
            string wkPath, GuiHelpEvents events, DateTime now)
        {
            string eventName = "workspace-unity";

            // Within the freshness window the cached value is returned without touching the disk.
            if (!WorkspaceConditions.IsOutOfDate(wkPath, eventName, events, now))
                return events.GetWorkspaceCondition(wkPath, eventName);

            // Empty workspaces return false without storing anything, so the next call checks
            // again.
            if (WorkspaceContentChecker.IsEmpty(wkPath))
                return false;

            bool isUnityWorkspace = CalculateIsUnityWorkspace(wkPath);

            events.AddWorkspaceCondition(wkPath, eventName, now, isUnityWorkspace);

            return isUnityWorkspace;
        }

        internal static bool IsUnityFolder(Dictionary<string, FsNode> children)
        {
            FsNode assets;
            FsNode projectSettings;

            // Both entries must exist under these exact-case names and both must be directories; a
            // file named Assets fails the test.
            if (!children.TryGetValue("Assets", out assets) ||
                !children.TryGetValue("ProjectSettings", out projectSettings))
                return false;

            return assets.IsDir && projectSettings.IsDir;
        }

        static bool CalculateIsUnityWorkspace(string wkPath)
        {
            FsReader fsReader = new FsReader();
            Queue<string> foldersToFind = new Queue<string>();

            foldersToFind.Enqueue(wkPath);

            while (foldersToFind.Count > 0)
            {
                string path = foldersToFind.Dequeue();

                Dictionary<string, FsNode> children = fsReader.GetNodesHashed(path);

                // Folders that cannot be read or have no entries are skipped, and the search goes
                // on with the rest of the queue.
                if (children == null || children.Count == 0)
                    continue;

                if (IsUnityFolder(children))
                    return true;

                foreach (FsNode childNode in children.Values)
                {
                    if (!childNode.IsDir)
                        continue;

                    foldersToFind.Enqueue(Path.Combine(path, childNode.Name));
                }
            }

            return false;
        }
    }
}
