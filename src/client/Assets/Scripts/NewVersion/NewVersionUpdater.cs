/*
 * Polls a REST API for a newer version, caches the latest response and pushes it to every
 * registered listener. Start runs one check at once and then a repeating timer;
 * OverrideCurrentVersion also checks at once. Each check fetches the response on a background
 * thread. On supported platforms it also asks the download task whether the installer is already
 * on disk. Listeners are notified in the completion delegate. A lock-guarded flag drops a check
 * requested while another is still running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;

using Codice;
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.LogWrapper;

namespace PlasticGui.NewVersion
{
    public class NewVersionUpdater : NewVersionUpdater.INewVersionUpdater, IDisposable
    {
        public interface INewVersionNotify
        {
            void OnNewVersion(
                NewVersionResponse response,
                bool isNewVersionDownloaded);
        }

        public interface INewVersionUpdater : IDisposable
        {
            void CheckNewVersion(CancellationToken token);
            NewVersionResponse GetCachedNewVersion();
            void RegisterNotify(INewVersionNotify notify);
            void UnregisterNotify(INewVersionNotify notify);
            void Start();
            void Stop();
        }

        public NewVersionUpdater(IPlasticWebRestApi restApi, IPlasticTimerBuilder timerBuilder)
        {
            mRestApi = restApi;
            mTimerBuilder = timerBuilder;
        }

        /// <summary>
        /// Later checks, including timer ticks, also use the override instead of the assembly
        /// version.
        /// </summary>
        public void OverrideCurrentVersion(string currentVersion)
        {
            mCurrentVersionOverride = currentVersion;

            CheckNewVersion(GetCurrentVersion(), CancellationToken.None);
        }

        void IDisposable.Dispose()
        {
            Stop();
        }

        void INewVersionUpdater.Stop()
        {
            Stop();
        }

        void INewVersionUpdater.Start()
        {
            CheckNewVersion(GetCurrentVersion(), CancellationToken.None);
            StartTimer();
        }

        void INewVersionUpdater.CheckNewVersion(CancellationToken token)
        {
            CheckNewVersion(GetCurrentVersion(), token);
        }

        NewVersionResponse INewVersionUpdater.GetCachedNewVersion()
        {
            return mNewVersion;
        }

        void INewVersionUpdater.RegisterNotify(INewVersionNotify notify)
        {
            mNotifyList.Add(notify);
        }

        void INewVersionUpdater.UnregisterNotify(INewVersionNotify notify)
        {
            mNotifyList.Remove(notify);
        }

        /// <summary>
        /// Only stops the timer. A check already in flight still completes and notifies.
        /// </summary>
        void Stop()
        {
            if (mTimer == null)
                return;

            mTimer.Stop();
        }

        /// <summary>
        /// The running flag is set under the lock but cleared in the completion delegate, so a
        /// check that arrives meanwhile is dropped rather than queued.
        /// </summary>
        void CheckNewVersion(string currentVersion, CancellationToken cancellationToken)
        {
            lock (mSyncLock)
            {
                if (mCheckNewVersionRunning)
                    return;

                mCheckNewVersionRunning = true;
            }

            mLog.Debug("Checking for new plasticscm version");

            Edition edition = GetEdition();

            mLog.DebugFormat("Edition [{0}]", edition.ToString());
            mLog.DebugFormat("Current version [{0}]", currentVersion);

            bool isNewVersionDownloaded = false;

            NewVersionResponse newVersion = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    newVersion = mRestApi.GetNewVersion(currentVersion, edition);
                    // Cancellation leaves the cached response untouched, and the completion
                    // delegate then skips notification.
                    if (cancellationToken.IsCancellationRequested)
                        return;

                    mNewVersion = newVersion;

                    if (!NewVersionNotificationLogic.IsAutoUpgradeSupported())
                        return;

                    // No newer version means any previously downloaded installer is obsolete, so
                    // the upgrade folder is emptied.
                    if (newVersion == null)
                    {
                        DownloadTask.Get().CleanUpgradeFolder();
                        return;
                    }

                    isNewVersionDownloaded = DownloadTask
                        .Get().IsNewVersionDownloaded(newVersion.GetInstallerUrl());
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Cleared first so even a failed or cancelled check lets the next one run.
                    mCheckNewVersionRunning = false;

                    // Errors are logged only; listeners keep whatever they were last told.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.LogException("NewVersionUpdater", waiter.Exception);
                        return;
                    }

                    if (cancellationToken.IsCancellationRequested)
                        return;

                    LogNewVersionResponse(mLog, newVersion);

                    NotifyOnNewVersion(newVersion, isNewVersionDownloaded);
                });
        }

        /// <summary>
        /// Backed by a HashSet, so a listener registered twice is still called once per check.
        /// </summary>
        void NotifyOnNewVersion(
            NewVersionResponse newVersion,
            bool isNewVersionDownloaded)
        {
            foreach (INewVersionNotify notify in mNotifyList)
            {
                notify.OnNewVersion(newVersion, isNewVersionDownloaded);
            }
        }

        /// <summary>
        /// Non-repeating flag false and the period constant go to the timer builder; each tick runs
        /// a fresh check against the current version.
        /// </summary>
        void StartTimer()
        {
            mTimer = mTimerBuilder.Get(
                false,
                CHECK_NEW_VERSION_PERIOD,
                new ThreadWaiter.TimerTick(
                    () => CheckNewVersion(GetCurrentVersion(), CancellationToken.None)));
            mTimer.Start();
        }

        /// <summary>
        /// The override wins when set; otherwise the executing assembly's version string is sent to
        /// the server.
        /// </summary>
        string GetCurrentVersion()
        {
            if (mCurrentVersionOverride != null)
                return mCurrentVersionOverride;

            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        static void LogNewVersionResponse(ILog log, NewVersionResponse response)
        {
            if (response == null)
            {
                log.Debug("No new version returned");
                return;
            }

            StringBuilder builder = new StringBuilder();
            builder.AppendLine("New version response:");
            builder.AppendFormat("    New version [{0}]", response.Version);
            builder.AppendLine();
            builder.AppendFormat("    Versions behind [{0}]", response.VersionsBehind);
            builder.AppendLine();
            builder.AppendFormat("    Download link [{0}]", response.DownloadLink);

            log.Debug(builder.ToString());
        }

        /// <summary>
        /// Cloud is checked before DVCS, so a build that matches both reports Cloud.
        /// </summary>
        static Edition GetEdition()
        {
            if (EditionToken.IsCloudEdition())
                return Edition.Cloud;

            if (EditionToken.IsDvcsEdition())
                return Edition.Dvcs;

            return Edition.Regular;
        }

        readonly object mSyncLock = new object();
        readonly HashSet<INewVersionNotify> mNotifyList = new HashSet<INewVersionNotify>();

        IPlasticTimerBuilder mTimerBuilder;
        IPlasticTimer mTimer;

        NewVersionResponse mNewVersion;
        bool mCheckNewVersionRunning;
        string mCurrentVersionOverride;

        static readonly ILog mLog = LogManager.GetLogger("NewVersionUpdater");

        IPlasticWebRestApi mRestApi;

        /// <summary>
        /// Polling interval handed to the timer builder.
        /// </summary>
        const int CHECK_NEW_VERSION_PERIOD = 10800000;
    }
}
