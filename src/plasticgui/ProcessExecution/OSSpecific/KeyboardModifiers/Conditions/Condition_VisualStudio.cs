/*
 * Detects whether a workspace contains solution or project files, and checks the matching
 * ignore-rule list. IsVisualStudioWorkspace and AreAllIgnoredRulesDefined return a cached boolean
 * from events while it is fresh. Otherwise they compute the value and store it under their own
 * event names. Detection walks folders breadth-first and never descends into folders that
 * UnityConditions.IsUnityFolder recognizes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;

namespace PlasticGui.Help.Conditions
{
    public static class VisualStudioConditions
    {
        /// <summary>
        /// Entries starting with '!' are negated: GetNotDefinedIgnoredRules counts them as defined
        /// only when their sample path is not ignored.
        /// </summary>
        public static readonly string[] IgnoredRules =
        {
            // Visual Studio Rules
            "/ignore.conf",
            "*.rsuser",
            "*.suo",
            "*.user",
            "*.userosscache",
            "*.sln.docstates",

            // Excluding Unity project
            "Bin", "bin",
            "Obj", "obj",
            "Log", "log",
            ".vs", "project.lock.json", "project.fragment.lock.json",
            "artifacts",

            // Nuget
            "*.nupkg",
            "**/Packages", "**/packages",
            "!**/Packages/build", "!**/packages/build",
            "*nuget.props", "*.nuget.targets",

            // Resharper
            ".localhistory"
        };

        public static bool IsVisualStudioWorkspace(
            string wkPath, GuiHelpEvents events, DateTime now)
        {
            string eventName = "workspace-visual-studio";

            // Unlike the UnityConditions check there is no empty-workspace shortcut, so every
            // out-of-date call walks the tree and stores the result.
            if (!WorkspaceConditions.IsOutOfDate(wkPath, eventName, events, now))
                return events.GetWorkspaceCondition(wkPath, eventName);

            bool isVisualStudioWorkspace = CalculateIsVisualStudioWorkspace(wkPath);

            events.AddWorkspaceCondition(wkPath, eventName, now, isVisualStudioWorkspace);

            return isVisualStudioWorkspace;
        }

        static bool CalculateIsVisualStudioWorkspace(string wkPath)
        {
            FsReader fsReader = new FsReader();
            Queue<string> foldersToFind = new Queue<string>();

            foldersToFind.Enqueue(wkPath);

            while (foldersToFind.Count > 0)
            {
                string path = foldersToFind.Dequeue();

                Dictionary<string, FsNode> children = fsReader.GetNodesHashed(path);

                if (children == null || children.Count == 0)
                    continue;

                // Skips the whole folder, files included, so a .csproj directly in it or anywhere
                // below it is not counted; its subfolders are never queued.
                if (UnityConditions.IsUnityFolder(children))
                    continue;

                foreach (FsNode childNode in children.Values)
                {
                    // Names are tested before the directory check, so a directory whose name ends
                    // in .sln also matches.
                    if (IsVisualStudioFile(childNode.Name))
                        return true;

                    if (!childNode.IsDir)
                        continue;

                    foldersToFind.Enqueue(Path.Combine(path, childNode.Name));
                }
            }

            return false;
        }

        static bool IsVisualStudioFile(string name)
        {
            // Null or empty names never match.
            if (string.IsNullOrEmpty(name))
                return false;

            // The suffix match is case-sensitive: 'App.csproj' matches, while 'App.CSPROJ' does
            // not.
            return (name.EndsWith(".sln")
                || name.EndsWith(".csproj")
                || name.EndsWith(".vcxproj")
                || name.EndsWith(".vbproj"));
        }

        public static bool AreAllIgnoredRulesDefined(
            WorkspaceInfo wkInfo,
            GuiHelpEvents events,
            DateTime now)
        {
            string eventName = "workspace-ignored-visual-studio";

            if (!WorkspaceConditions.IsOutOfDate(
                  wkInfo.ClientPath, eventName, events, now))
                return events.GetWorkspaceCondition(wkInfo.ClientPath, eventName);

            bool areAllDefined = WorkspaceConditions.AreAllIgnoredRulesDefined(
                wkInfo, IgnoredRules);

            events.AddWorkspaceCondition(
                wkInfo.ClientPath, eventName, now, areAllDefined);

            return areAllDefined;
        }

        public static List<string> GetMissingIgnoredRules(
            WorkspaceInfo wkInfo)
        {
            // Rules are returned in list order, and negated ones keep their leading '!'.
            return WorkspaceConditions.GetNotDefinedIgnoredRules(wkInfo, IgnoredRules);
        }
    }
}
