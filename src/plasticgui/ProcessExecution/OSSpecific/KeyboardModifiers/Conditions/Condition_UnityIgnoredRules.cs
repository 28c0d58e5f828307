/*
 * Holds the ignore-rule list expected for this kind of workspace and checks it against the
 * workspace's ignore configuration. AreAllIgnoredRulesDefined caches its boolean per workspace
 * path under its own event name for the freshness window. The two GetMissing methods always
 * recompute through WorkspaceConditions.GetNotDefinedIgnoredRules.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace PlasticGui.Help.Conditions
{
    public static partial class UnityConditions
    {
        /// <summary>
        /// Each rule is tested by turning it into a sample path and asking the workspace filter
        /// whether that path is ignored. Several rules appear in two letter cases so both spellings
        /// get checked. Two entries must equal RENAMED_PRIVATE_REGEXP and
        /// RENAMED_PRIVATE_META_REGEXP exactly to receive their special sample paths.
        /// </summary>
        public static readonly string[] IgnoredRules =
        {
            // Unity
            "Library", "library",
            "Temp", "temp",
            "Obj", "obj",
            "Build", "build",
            "Builds", "builds",
            "UserSettings", "usersettings",
            "MemoryCaptures", "memorycaptures",
            "Logs", "logs",

            "**/Assets/AssetStoreTools", "**/assets/assetstoretools",

            // DevTools
            "/Assets/Plugins/PlasticSCM*", "/assets/plugins/PlasticSCM*",

            // VCS
            "*.private",
            "*.private.meta",
            "^*.private.[0-9]+$",
            "^*.private.[0-9]+.meta$",

            // Editors
            ".vs", ".vscode", ".idea", ".gradle",

            // Rider
            "ExportedObj", ".consulo",

            // Visual Studio
            "*.csproj", "*.unityproj", "*.sln", "*.suo", "*.tmp", "*.user", "*.userprefs",

            // Unity
            "*.pidb", "*.booproj", "*.svd", "*.pdb", "*.mdb", "*.opendb", "*.VC.db",

            // Unity MonoDevelop
            "*.pidb.meta", "*.pdb.meta", "*.mdb.meta",

            // Unity3D generated crash report
            "sysinfo.txt", "crashlytics-build.properties",

            // Unity3D generated builds
            "*.apk", "*.aab", "*.app",

            // Unity3D generated meta file
            "*.unitypackage",

            // Unity 2022 DirMon sync tmp file
            UNITY_DIR_MON_SYNC_FILE_RULE,

            // Unity AddressableAssetsData
            "**/Assets/AddressableAssetsData/*/*.bin*", "**/assets/addressableassetsdata/*/*.bin*",

            // Unity StreamingAssets
            "**/Assets/StreamingAssets/aa.meta", "**/assets/streamingassets/*/aa/*",

            // Mac OS generated files
            ".DS_Store*",

            // Windows thumbnail cache files
            "Thumbs.db", "Desktop.ini"
        };

        public static bool AreAllIgnoredRulesDefined(
            WorkspaceInfo wkInfo,
            GuiHelpEvents events,
            DateTime now)
        {
            string eventName = "workspace-ignored-unity";

            // The workspace client path is the cache key, so one stored answer serves every call
            // for that path until it expires.
            if (!WorkspaceConditions.IsOutOfDate(
                  wkInfo.ClientPath, eventName, events, now))
                return events.GetWorkspaceCondition(wkInfo.ClientPath, eventName);

            bool areAllDefined = WorkspaceConditions.AreAllIgnoredRulesDefined(
                wkInfo, IgnoredRules);

            // Stores the fresh result with the caller's timestamp, which IsOutOfDate later
            // compares against.
            events.AddWorkspaceCondition(
                wkInfo.ClientPath, eventName, now, areAllDefined);

            return areAllDefined;
        }

        public static List<string> GetMissingIgnoredRules(
            WorkspaceInfo wkInfo)
        {
            // Returns the missing rules in list order. When no ignore rules are defined at all,
            // every rule comes back.
            return WorkspaceConditions.GetNotDefinedIgnoredRules(wkInfo, IgnoredRules);
        }

        public static List<string> GetMissingIgnoredRuleForUnityDirMonSyncFile(
            WorkspaceInfo wkInfo)
        {
            return WorkspaceConditions.GetNotDefinedIgnoredRules(
                wkInfo, new string[]{UNITY_DIR_MON_SYNC_FILE_RULE});
        }
    }
}
