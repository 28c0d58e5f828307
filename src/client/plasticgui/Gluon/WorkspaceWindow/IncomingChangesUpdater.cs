/*
 * Runs incoming-changes checks for one workspace: on construction, on each timer tick and on
 * demand. Every path leads into Update, which skips the check while the shared ExecutionStatus
 * reports a recent exception or a check already running. Otherwise it hands that status to
 * CheckIncomingChanges.ForWorkspace, whose after-operation step marks it completed.
 */
using System;

using Codice.CM.Common;
using Codice.Client.Common.Threading;

using PlasticGui.WorkspaceWindow;
using Codice.LogWrapper;

namespace PlasticGui.Gluon.WorkspaceWindow
{
    public class IncomingChangesUpdater : IIncomingChangesUpdater
    {
        public IncomingChangesUpdater(
            WorkspaceInfo wkInfo,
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

            // The first check runs here in the constructor, before Start has created any timer.
            UpdateNow();
        }

        public void Start()
        {
            // Calling Start twice keeps the existing timer rather than creating a second one. Stop
            // clears the field, so a later Start builds a new timer.
            if (mTimer != null)
                return;

            mTimer = mTimerBuilder.Get(false,
                60000,
                new ThreadWaiter.TimerTick(UpdateNow));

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

        public void Update(DateTime now)
        {
            if (mCurrentExecutionStatus.IsDisabledBecauseExceptionHappened(now))
            {
                mLog.WarnFormat("IncomingChangesUpdater returning because an exception happened in the last {0} seconds",
                    mCurrentExecutionStatus.MaxSecondsToDisableByException);
                return;
            }

            // TrySetRunning both tests and claims the running state. Each path after it ends in
            // SetAsCompleted, either in ForWorkspace's after-operation delegate or in the catch
            // below.
            if (!mCurrentExecutionStatus.TrySetRunning())
            {
                mLog.Warn("IncomingChangesUpdater returning because there is already another running incoming changes operation");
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
            catch (Exception ex)
            {
                // An exception raised out of ForWorkspace means this call cannot rely on the
                // after-operation delegate having completed the status. Only the message goes to
                // the error log; the stack trace goes to debug.
                mCurrentExecutionStatus.SetAsCompleted();
                mLog.ErrorFormat("Error checking new incoming changes for workspace '{0}': {1} ",
                    mWkInfo.Name, ex.Message);
                mLog.DebugFormat("Stack trace:{0}{1}",
                    Environment.NewLine, ex.StackTrace);
            }
        }

        void UpdateNow()
        {
            Update(DateTime.Now);
        }

        /// <summary>
        /// One status object is shared by every check this instance starts, which is what lets
        /// Update detect an overlapping or recently failed run.
        /// </summary>
        readonly ExecutionStatus mCurrentExecutionStatus =
            new ExecutionStatus(60);

        IPlasticTimer mTimer;

        readonly CheckIncomingChanges.IUpdateIncomingChanges mUpdateIncomingChanges;
        readonly CheckIncomingChanges.ICalculateIncomingChanges mCalculateIncomingChanges;
        readonly CheckIncomingChanges.IAutoRefreshIncomingChangesView mAutoRefreshIncomingChangesView;
        readonly IPlasticTimerBuilder mTimerBuilder;

        readonly WorkspaceInfo mWkInfo;

        static ILog mLog = LogManager.GetLogger("IncomingChangesUpdater");
    }
}
