/*
 * Checks a workspace for incoming changes on a timer and hands the work to
 * CheckIncomingChanges.ForWorkspace, along with the calculator, updater and view callbacks given
 * at construction. The constructor runs one check straight away. Start builds a timer whose
 * callback is AutoUpdate, and Stop or Dispose tears it down so that Start can build another. Every
 * check goes through Update, which skips temporary workspaces, one call after DisableOnce, a
 * window after an exception, and the case where a check is already running. The single
 * ExecutionStatus instance is the state that IsRunning, AutoUpdate and Update all consult.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;

using CheckIncomingChanges = PlasticGui.WorkspaceWindow.CheckIncomingChanges;

namespace PlasticGui.WorkspaceWindow
{
    public class IncomingChangesUpdater : IIncomingChangesUpdater
    {
        public bool IsRunning { get { return mCurrentExecutionStatus.IsRunning; } }

        /// <summary>
        /// Set by DisableOnce and cleared by the next Update that gets past the temporary-workspace
        /// test. Because it is a plain flag, only one check is skipped, however many times
        /// DisableOnce was called.
        /// </summary>
        bool mIsDisabledOnce = false;

        /// <summary>
        /// Built with the 60-second constant that Update's warning reports as the exception window.
        /// The same instance is passed into ForWorkspace.
        /// </summary>
        readonly ExecutionStatus mCurrentExecutionStatus = new ExecutionStatus(
            MAX_SECONDS_TO_DISABLE_BY_EXCEPTIONS);

        IPlasticTimer mTimer;

        readonly CheckIncomingChanges.IUpdateIncomingChanges mUpdateIncomingChanges;
        readonly CheckIncomingChanges.ICalculateIncomingChanges mCalculateIncomingChanges;
        readonly CheckIncomingChanges.IAutoRefreshIncomingChangesView mAutoRefreshIncomingChangesView;
        readonly IPlasticTimerBuilder mTimerBuilder;
        readonly WorkspaceInfo mWkInfo;

        public IncomingChangesUpdater(WorkspaceInfo wkInfo,
            IPlasticTimerBuilder timerBuilder,
            CheckIncomingChanges.IAutoRefreshIncomingChangesView autoRefreshIncomingChangesView,
            CheckIncomingChanges.ICalculateIncomingChanges calculateIncomingChanges,
            CheckIncomingChanges.IUpdateIncomingChanges updateIncomingChanges)
        {
            mWkInfo = wkInfo;

            mTimerBuilder = timerBuilder;
            mAutoRefreshIncomingChangesView = autoRefreshIncomingChangesView;
            mCalculateIncomingChanges = calculateIncomingChanges;
            mUpdateIncomingChanges = updateIncomingChanges;

            // Runs a check at construction, so one happens even if Start is never called.
            UpdateNow();
        }

        public ExecutionStatus GetCurrentExecutionStatusForTesting()
        {
            return mCurrentExecutionStatus;
        }

        public void Start()
        {
            // Start does nothing while a timer exists, so repeated calls never create a second
            // timer.
            if (mTimer != null)
                return;

            mTimer = mTimerBuilder.Get(false, AUTO_UPDATE_MAX_WAIT_TIME,
                AutoUpdate);

            mTimer.Start();
        }

        public void Stop()
        {
            if (mTimer == null)
                return;

            mTimer.Stop();
            // Setting the field to null lets a later Start build a fresh timer.
            mTimer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        public void DisableOnce()
        {
            mIsDisabledOnce = true;
        }

        public void AutoUpdate()
        {
            // The IsAutoUpdateAllowed gate applies only to timer-driven runs. Direct calls to
            // Update bypass it.
            if (!mCurrentExecutionStatus.IsAutoUpdateAllowed())
                return;

            UpdateNow();
        }

        public void Update(DateTime now)
        {
            if (mWkInfo.IsTemporary)
                return;

            // This test comes after the temporary test, so calls on a temporary workspace leave
            // the flag set. Example: after DisableOnce, the next tick returns and clears the flag,
            // and the tick after that runs a check.
            if (mIsDisabledOnce)
            {
                mIsDisabledOnce = false;
                return;
            }

            if (mCurrentExecutionStatus.IsDisabledBecauseExceptionHappened(now))
            {
                mLog.WarnFormat("IncomingChangesUpdater returning because " +
                    "an exception happened in the last {0} seconds",
                    mCurrentExecutionStatus.MaxSecondsToDisableByException);
                return;
            }

            if (!mCurrentExecutionStatus.TrySetRunning())
            {
                mLog.Warn("IncomingChangesUpdater returning because " +
                    "there is already another running incoming changes operation");
                return;
            }

            try
            {
                CheckIncomingChanges.ForWorkspace(
                    mWkInfo,
                    mCurrentExecutionStatus,
                    mCalculateIncomingChanges,
                    mUpdateIncomingChanges,
                    mAutoRefreshIncomingChangesView);
            }
            catch (Exception e)
            {
                // Only the failure path calls SetAsCompleted here. The exception is logged and
                // swallowed, so neither the constructor nor the timer callback sees it.
                mCurrentExecutionStatus.SetAsCompleted();

                mLog.ErrorFormat("Error checking new incoming changes for workspace '{0}': {1} ",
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

        static readonly ILog mLog = LogManager.GetLogger("IncomingChangesUpdater");
    }
}
