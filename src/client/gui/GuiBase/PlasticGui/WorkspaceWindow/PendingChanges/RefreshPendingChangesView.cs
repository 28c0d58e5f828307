/*
 * Refreshes the pending changes view, first adding missing ignore rules the first time a call
 * finds that the workspace is a Unity workspace. The rules are written through a thread waiter,
 * and refreshAction runs in its completion delegate, so the view refreshes after the rules are
 * written or the attempt fails.
 */
using Codice.Client.Common.Threading;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class RefreshPendingChangesView
    {
        public void InitIgnoredRulesAndRefreshView(
            string wkPath, System.Action refreshAction)
        {
            // Once the flag is set, later calls skip the Unity check and the rules write and
            // refresh at once. The flag belongs to the instance, not to a workspace path.
            if (mAreUnityIgnoredRulesInitialized)
            {
                refreshAction.Invoke();
                return;
            }

            // Skip the missing ignore rules check unless the wk is a Fast Unity wk
            // If a wk is known to be just a regular wk, it will never become a Unity wk
            if (!PlasticGui.Help.Conditions.UnityConditions.IsUnityWorkspaceUsingFastCheck(
                    wkPath,
                    Codice.CM.Client.Gui.PlasticHelpEvents.Get(),
                    System.DateTime.UtcNow))
            {
                // The flag stays unset on this path, so a non-Unity workspace is checked again on
                // every call.
                refreshAction.Invoke();
                return;
            }

            // The flag is set before the background work starts, so later calls do not retry a
            // failed write.
            mAreUnityIgnoredRulesInitialized = true;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                delegate ()
                {
                    // A workspace that has its own ignore config gets only the one missing rule
                    // for the Unity dir-mon sync file. When the global config defines one instead,
                    // nothing is written. With neither, all missing Unity rules are written.
                    if (IsIgnoreConfigDefined.InWorkspace(wkPath))
                    {
                        PlasticGui.Help.Actions.AddIgnoreRules.WriteRules(
                            wkPath,
                            PlasticGui.Help.Conditions.UnityConditions.GetMissingIgnoredRuleForUnityDirMonSyncFile(Plastic.API.GetWorkspaceFromPath(wkPath)));
                        return;
                    }

                    if (IsIgnoreConfigDefined.InGlobalConfig(Plastic.API.GetWorkspaceFromPath(wkPath)))
                        return;

                    PlasticGui.Help.Actions.AddIgnoreRules.WriteRules(
                        wkPath,
                        PlasticGui.Help.Conditions.UnityConditions.GetMissingIgnoredRules(Plastic.API.GetWorkspaceFromPath(wkPath)));
                },
                delegate ()
                {
                    // The refresh runs whether or not the write failed; an exception is only
                    // logged.
                    refreshAction.Invoke();

                    if (waiter.Exception == null)
                        return;

                    mLog.ErrorFormat("Error adding ignore rules for workspace: {0}", waiter.Exception.ToString());
                    mLog.DebugFormat("Stack trace: {0}", waiter.Exception.StackTrace);
                });
        }

        bool mAreUnityIgnoredRulesInitialized;

        static readonly ILog mLog = LogManager.GetLogger("RefreshPendingChangesView");

    }
}
