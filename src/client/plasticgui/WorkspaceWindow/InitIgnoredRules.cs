/*
 * Makes sure a Unity workspace has ignore rules. Depending on what exists, it completes the
 * workspace ignore config, leaves a global one alone, or writes a new set of rules. ForWorkspace
 * first runs a fast Unity-workspace check and then delegates. ForUnityWorkspace can be called
 * directly when the caller already knows the workspace is a Unity one. Failures are logged and
 * never reach the caller.
 */
using Codice.CM.Common;
using Codice.CM.Client.Gui;
using Codice.LogWrapper;

using PlasticGui.Help.Actions;
using PlasticGui.Help.Conditions;
using PlasticGui.WorkspaceWindow.PendingChanges;

using System;

namespace PlasticGui.WorkspaceWindow
{
    public class InitIgnoredRules
    {
        public static void ForWorkspace(WorkspaceInfo wkInfo)
        {
            if (!UnityConditions.IsUnityWorkspaceUsingFastCheck(wkInfo.ClientPath,
                PlasticHelpEvents.Get(), DateTime.UtcNow))
                return;

            ForUnityWorkspace(wkInfo);
        }

        public static void ForUnityWorkspace(WorkspaceInfo wkInfo)
        {
            try
            {
                int init = Environment.TickCount;

                // When the workspace has its own ignore config, only what
                // GetMissingIgnoredRuleForUnityDirMonSyncFile returns is written into it.
                if (IsIgnoreConfigDefined.InWorkspace(wkInfo.ClientPath))
                {
                    AddIgnoreRules.WriteRules(wkInfo.ClientPath,
                        UnityConditions.GetMissingIgnoredRuleForUnityDirMonSyncFile(wkInfo));

                    mLog.DebugFormat("Completing the ignore file in workspace time {0} ms",
                        Environment.TickCount - init);

                    return;
                }

                // A global ignore config makes the method return without writing anything. The
                // logged times are milliseconds computed from Environment.TickCount.
                if (IsIgnoreConfigDefined.InGlobalConfig(wkInfo))
                {
                    mLog.DebugFormat("Detected an ignore file in the global config time {0} ms",
                        Environment.TickCount - init);

                    return;
                }

                // With no ignore config anywhere, the full set from GetMissingIgnoredRules is
                // written into the workspace.
                AddIgnoreRules.WriteRules(wkInfo.ClientPath,
                    UnityConditions.GetMissingIgnoredRules(wkInfo));

                mLog.DebugFormat("Creating an ignore file in workspace time {0} ms",
                    Environment.TickCount - init);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("Error adding ignore rules for Unity workspace: {0}", ex.Message);
                mLog.DebugFormat("Stack trace: {0}", ex.StackTrace);
            }
        }

        static readonly ILog mLog = LogManager.GetLogger("InitIgnoredRules");
    }
}
