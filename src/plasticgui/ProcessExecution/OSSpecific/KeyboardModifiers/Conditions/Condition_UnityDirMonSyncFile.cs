/*
 * Offers a cheaper variant of the workspace check that looks only at the direct children of the
 * workspace root. It uses the same cache lookup and empty-workspace shortcut as IsUnityWorkspace,
 * but does not write its computed answer back to events.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common;

namespace PlasticGui.Help.Conditions
{
    public static partial class UnityConditions
    {
        /// <summary>
        /// This rule is also part of IgnoredRules and is checked on its own by
        /// GetMissingIgnoredRuleForUnityDirMonSyncFile.
        /// </summary>
        public const string UNITY_DIR_MON_SYNC_FILE_RULE = "~UnityDirMonSyncFile~*";

        public static bool IsUnityWorkspaceUsingFastCheck(
            string wkPath, GuiHelpEvents events, DateTime now)
        {
            string eventName = "workspace-unity";

            if (!WorkspaceConditions.IsOutOfDate(wkPath, eventName, events, now))
                return events.GetWorkspaceCondition(wkPath, eventName);

            if (WorkspaceContentChecker.IsEmpty(wkPath))
                return false;

            return ContainsUnityFolderAtTopLevel(wkPath);
        }

        static bool ContainsUnityFolderAtTopLevel(string wkPath)
        {
            FsReader fsReader = new FsReader();

            Dictionary<string, FsNode> children = fsReader.GetNodesHashed(wkPath);

            if (children == null || children.Count == 0)
                return false;

            return IsUnityFolder(children);
        }
    }
}
