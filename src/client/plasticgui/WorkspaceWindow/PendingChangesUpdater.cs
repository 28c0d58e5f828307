/*
 * Checks a workspace's pending changes through CheckPendingChanges.ForWorkspace, using the change
 * detector, view and callbacks given at construction. The constructor runs one check straight
 * away. Start builds a timer whose callback is AutoUpdate, and Stop or Dispose removes it so that
 * Start can build another. AutoUpdate adds several gates of its own before calling Update. Update
 * then skips temporary workspaces, a window after an exception, and the case where a check is
 * already running. The shared ExecutionStatus answers both IsRunning forms and decides whether
 * auto-update is allowed.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.FsNodeReaders;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;

using CheckPendingChanges = PlasticGui.WorkspaceWindow.CheckPendingChanges;

namespace PlasticGui.WorkspaceWindow
{
    public class PendingChangesUpdater : IPendingChangesUpdater
    {
        public bool IsRunning { get { return mCurrentExecutionStatus.IsRunning; } }

        /// <summary>
        /// Changed by EnableAutoUpdate and DisableAutoUpdate, and read only in AutoUpdate. A
        /// disabled updater still runs checks from the constructor or from direct Update calls.
        /// </summary>
        bool mIsEnabledAutoUpdate = true;

        readonly ExecutionStatus mCurrentExecutionStatus = new ExecutionStatus(
            MAX_SECONDS_TO_DISABLE_BY_EXCEPTIONS);

        IPlasticTimer mTimer;

        readonly CheckPendingChanges.IUpdatePendingChanges mUpdatePendingChanges;
        readonly CheckPendingChanges.ICalculatePendingChanges mCalculatePendingChanges;
        readonly CheckPendingChanges.IPendingChangesView mPendingChangesView;
        readonly IPlasticTimerBuilder mTimerBuilder;
        readonly INewChangesInWk mNewChangesInWk;
        readonly WorkspaceInfo mWkInfo;

        public PendingChangesUpdater(
            WorkspaceInfo wkInfo,
            INewChangesInWk newChangesInWk,
            IPlasticTimerBuilder timerBuilder,
            CheckPendingChanges.IPendingChangesView pendingChangesView,
            CheckPendingChanges.ICalculatePendingChanges calculatePendingChanges,
            CheckPendingChanges.IUpdatePendingChanges updatePendingChanges)
        {
            mWkInfo = wkInfo;
            mNewChangesInWk = newChangesInWk;

            mTimerBuilder = timerBuilder;
            mPendingChangesView = pendingChangesView;
            mCalculatePendingChanges = calculatePendingChanges;
            mUpdatePendingChanges = updatePendingChanges;

            // This first check happens whether or not Start is ever called. Any exception inside
            // it is logged, not thrown.
            UpdateNow();
        }

        public ExecutionStatus GetCurrentExecutionStatusForTesting()
        {
            return mCurrentExecutionStatus;
        }

        /// <summary>
        /// Explicit interface method that returns the same value as the IsRunning property.
        /// </summary>
        bool IPendingChangesUpdater.IsRunning()
        {
            return mCurrentExecutionStatus.IsRunning;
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

        public void EnableAutoUpdate()
        {
            mIsEnabledAutoUpdate = true;
        }

        public void DisableAutoUpdate()
        {
            mIsEnabledAutoUpdate = false;
        }

        public void AutoUpdate()
        {
            // A timer tick passes five gates in order, and any of them can end it early. They are
            // the enable flag, the status's auto-update permission, the CommitAutoRefresh GUI
            // setting (read on every tick), unsaved edits in the pending changes view, and, when a
            // detector was given, whether it has detected changes.
            if (!mIsEnabledAutoUpdate)
                return;

            if (!mCurrentExecutionStatus.IsAutoUpdateAllowed())
                return;

            if (!PlasticGuiConfig.Get().Configuration.CommitAutoRefresh)
                return;

            if (mPendingChangesView.HasUnsavedChanges(mWkInfo))
                return;

            // A null detector removes this gate, so every otherwise-allowed tick runs a full
            // check. The same reference, which may be null, is also passed to ForWorkspace.
            if (mNewChangesInWk != null && !mNewChangesInWk.Detected())
                return;

            UpdateNow();
        }

        public void Update(DateTime now)
        {
            if (mWkInfo.IsTemporary)
                return;

            if (mCurrentExecutionStatus.IsDisabledBecauseExceptionHappened(now))
            {
                mLog.WarnFormat("PendingChangesUpdater returning because " +
                    "an exception happened in the last {0} seconds",
                    mCurrentExecutionStatus.MaxSecondsToDisableByException);
                return;
            }

            if (!mCurrentExecutionStatus.TrySetRunning())
            {
                mLog.Warn("PendingChangesUpdater returning because " +
                    "there is already another running pending changes operation");
                return;
            }

            try
            {
                CheckPendingChanges.ForWorkspace(
                    mWkInfo,
                    mNewChangesInWk,
                    mCurrentExecutionStatus,
                    mCalculatePendingChanges,
                    mUpdatePendingChanges,
                    mPendingChangesView);
            }
            catch (Exception e)
            {
                // Only the failure path calls SetAsCompleted here. The exception is logged and
                // swallowed, so timer ticks and the constructor never see it.
                mCurrentExecutionStatus.SetAsCompleted();

                mLog.ErrorFormat("Error checking pending changes for workspace '{0}': {1} ",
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

        static readonly ILog mLog = LogManager.GetLogger("PendingChangesUpdater");
    }
}
