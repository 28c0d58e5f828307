using System;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;

using CheckShelvedChanges = PlasticGui.WorkspaceWindow.CheckShelvedChanges;

namespace PlasticGui.WorkspaceWindow
{
    /// <summary>
    /// Checks a workspace for shelved changes, both on demand and on a timer. At most one check
    /// runs at a time, and checks pause after a failure.
    /// </summary>
    public class ShelvedChangesUpdater : IShelvedChangesUpdater
    {
        public bool IsRunning { get { return mCurrentExecutionStatus.IsRunning; } }

        bool mIsEnabled = true;

        readonly ExecutionStatus mCurrentExecutionStatus = new ExecutionStatus(
            MAX_SECONDS_TO_DISABLE_BY_EXCEPTIONS);

        IPlasticTimer mTimer;

        readonly CheckShelvedChanges.IUpdateShelvedChangesNotification mUpdateShelvedChangesNotification;
        readonly ICalculateShelvedChanges mCalculateShelvedChanges;
        readonly CheckShelvedChanges.IAutoRefreshApplyShelveView mAutoRefreshApplyShelveView;
        readonly IPlasticTimerBuilder mTimerBuilder;
        readonly WorkspaceInfo mWkInfo;

        public ShelvedChangesUpdater(WorkspaceInfo wkInfo,
            IPlasticTimerBuilder timerBuilder,
            CheckShelvedChanges.IAutoRefreshApplyShelveView autoRefreshApplyShelveView,
            ICalculateShelvedChanges calculateShelvedChanges,
            CheckShelvedChanges.IUpdateShelvedChangesNotification updateShelvedChangesNotification)
        {
            mWkInfo = wkInfo;

            mTimerBuilder = timerBuilder;
            mAutoRefreshApplyShelveView = autoRefreshApplyShelveView;
            mCalculateShelvedChanges = calculateShelvedChanges;
            mUpdateShelvedChangesNotification = updateShelvedChangesNotification;

            // Runs a check right away, so the notification is current before Start is called.
            UpdateNow();
        }

        public ExecutionStatus GetCurrentExecutionStatusForTesting()
        {
            return mCurrentExecutionStatus;
        }

        public void Start()
        {
            if (mTimer != null)
                return;

            // The period is 60000 ms = 60 s.
            mTimer = mTimerBuilder.Get(false, AUTO_UPDATE_MAX_WAIT_TIME,
                AutoUpdate);

            mTimer.Start();
        }

        public void Stop()
        {
            if (mTimer == null)
                return;

            mTimer.Stop();
            mTimer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        public void AutoUpdate()
        {
            if (!mCurrentExecutionStatus.IsAutoUpdateAllowed())
                return;

            UpdateNow();
        }

        /// <summary>
        /// Unlike the pending-changes updater, this blocks Update itself, so both timer calls and
        /// direct calls do nothing until Enable is called.
        /// </summary>
        public void Disable()
        {
            mIsEnabled = false;
        }

        public void Enable()
        {
            mIsEnabled = true;
        }

        public void Update(DateTime now)
        {
            if (mWkInfo.IsTemporary)
                return;

            if (!mIsEnabled)
                return;

            // After a failure, checks are refused for 60 seconds, so a failing check is not
            // retried every cycle.
            if (mCurrentExecutionStatus.IsDisabledBecauseExceptionHappened(now))
            {
                mLog.WarnFormat("ShelvedChangesUpdater returning because " +
                    "an exception happened in the last {0} seconds",
                    mCurrentExecutionStatus.MaxSecondsToDisableByException);
                return;
            }

            // This must be the last gate, because it marks the status as running. Any return
            // placed after it would leave the mark set.
            if (!mCurrentExecutionStatus.TrySetRunning())
            {
                mLog.Warn("ShelvedChangesUpdater returning because " +
                    "there is already another running shelved changes operation");
                return;
            }

            try
            {
                CheckShelvedChanges.ForWorkspace(
                    mWkInfo,
                    mCurrentExecutionStatus,
                    mCalculateShelvedChanges,
                    mUpdateShelvedChangesNotification,
                    mAutoRefreshApplyShelveView);
            }
            catch (Exception e)
            {
                // Clears the running mark on failure. Without it no later check could start.
                mCurrentExecutionStatus.SetAsCompleted();

                mLog.ErrorFormat("Error checking shelved changes for workspace '{0}': {1} ",
                    mWkInfo.Name, e.Message);

                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine,
                    e.StackTrace);
            }
        }

        public void SetAutoUpdateMaxWaitTimeForTesting(int autoUpdateMaxWaitTime)
        {
            mCurrentExecutionStatus.SetAutoUpdateMaxWaitTimeForTesting(autoUpdateMaxWaitTime);
        }

        void UpdateNow()
        {
            Update(DateTime.Now);
        }

        const int MAX_SECONDS_TO_DISABLE_BY_EXCEPTIONS = 60;
        const int AUTO_UPDATE_MAX_WAIT_TIME = 60000;

        static readonly ILog mLog = LogManager.GetLogger("ShelvedChangesUpdater");
    }
}
