/*
 * Shows or hides a workspace-mode notification depending on whether the current workspace is
 * partial and whether this UI is the partial-workspace one. The two factory methods fix that UI
 * flag. Start creates a repeating timer, running Update on each tick and once at once; Stop drops
 * the timer so Start can create another; Dispose only stops. SetWorkspace swaps the workspace and
 * refreshes at once.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow
{
    public class WorkspaceModeNotificationUpdater : IWorkspaceModeNotificationUpdater
    {
        void IWorkspaceModeNotificationUpdater.Update()
        {
            Update();
        }

        public static WorkspaceModeNotificationUpdater BuildForPlastic(
            WorkspaceInfo wkInfo,
            IWorkspaceModeNotificationPanel workspaceModeNotificationPanel,
            IPlasticTimerBuilder timerBuilder)
        {
            return new WorkspaceModeNotificationUpdater(
                wkInfo, workspaceModeNotificationPanel, timerBuilder, false);
        }

        public static WorkspaceModeNotificationUpdater BuildForGluon(
            WorkspaceInfo wkInfo,
            IWorkspaceModeNotificationPanel workspaceModeNotificationPanel,
            IPlasticTimerBuilder timerBuilder)
        {
            return new WorkspaceModeNotificationUpdater(
                wkInfo, workspaceModeNotificationPanel, timerBuilder, true);
        }

        public void SetWorkspace(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
            Update();
        }

        public void Start()
        {
            // Start is idempotent while a timer exists, so repeated calls never stack timers.
            if (mTimer != null)
                return;

            mTimer = mTimerBuilder.Get(
                false, TIMER_INTERVAL, new ThreadWaiter.TimerTick(Update));
            mTimer.Start();

            Update();
        }

        public void Stop()
        {
            if (mTimer == null)
                return;

            mTimer.Stop();
            // Clearing the reference is what lets a later Start build a new timer.
            mTimer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        WorkspaceModeNotificationUpdater(
            WorkspaceInfo wkInfo,
            IWorkspaceModeNotificationPanel workspaceModeNotificationPanel,
            IPlasticTimerBuilder timerBuilder,
            bool isGameUI)
        {
            mWkInfo = wkInfo;
            mWorkspaceModeNotificationPanel = workspaceModeNotificationPanel;
            mTimerBuilder = timerBuilder;
            mIsGameUI = isGameUI;
        }

        void Update()
        {
            // Without a workspace the panel keeps whatever state it last had.
            if (mWkInfo == null)
                return;

            // The notification shows on a mismatch: a workspace seen as partial in the non-Gluon
            // UI (true against false) shows it, and matching values hide it.
            if (IsCurrentWorkspacePartial() != mIsGameUI)
            {
                mWorkspaceModeNotificationPanel.ShowNotification();
                return;
            }

            mWorkspaceModeNotificationPanel.HideNotification();
        }

        bool IsCurrentWorkspacePartial()
        {
            // If the check throws, the error is logged and the workspace is treated as not
            // partial, so the Plastic UI hides the notification and the Gluon UI shows it.
            try
            {
                return Plastic.API.IsGluonWorkspace(mWkInfo);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("IsCurrentWorkspacePartial failed: {0}", ex.Message);
                mLog.DebugFormat("StackTrace:{0}{1}", Environment.NewLine, ex.StackTrace);
            }

            return false;
        }

        WorkspaceInfo mWkInfo;
        IPlasticTimer mTimer;
        bool mIsGameUI;

        readonly IWorkspaceModeNotificationPanel mWorkspaceModeNotificationPanel;
        readonly IPlasticTimerBuilder mTimerBuilder;

        /// <summary>
        /// Passed to the timer builder as the interval between Update ticks.
        /// </summary>
        const int TIMER_INTERVAL = 5000;

        static readonly ILog mLog = LogManager.GetLogger("WorkspaceModeNotificationUpdater");

        public interface IWorkspaceModeNotificationPanel
        {
            void ShowNotification();
            void HideNotification();
        }
    }
}
