/*
 * Drives the in-app upgrade flow. It listens to a version updater and shows a push notification
 * offering either a download or an install, then downloads the installer through a download task
 * while feeding a progress bar. When a download finishes in a modal waiter, the code shows an
 * error, offers the update again, or offers restart-and-upgrade. Installing first validates and
 * unzips a zipped installer, and falls back to a fresh download if that fails. It then asks the
 * closer to shut the app before starting the platform-specific installer. The cancellation source
 * field is shared between the running download and CancelDownload.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

using Codice;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi.Responses;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.NewVersion
{
    public class NewVersionNotificationLogic : NewVersionUpdater.INewVersionNotify, IDisposable
    {
        public enum AppToStartAfterUpgrade
        {
            Plastic,
            Gluon,
            UnityVCSTray
        };

        public interface IPushNotification
        {
            void ShowForUpdate();
            void ShowForInstall(Action installNewVersionAction);
            void Hide();
            void NotifyDownloadNewVersionStarted();
        }

        public interface IDownloadNewVersionBar
        {
            bool IsVisible { get; set; }
            void Reset();
            void UpdateProgressText(string text, bool isFinishedDownloading);
            void UpdateProgressPercentage(int progressPercentage);
            void ShowError(string text);
            void ShowRestartAndUpgradeButton();
            void SetNewVersionNotificationLogic(NewVersionNotificationLogic newVersionNotificationLogic);
        }

        public interface IApplicationCloser
        {
            bool Close();
        }

        /// <summary>
        /// Only Windows and macOS have an installer launcher below; the updater also uses this to
        /// decide whether to look at the local download state at all.
        /// </summary>
        public static bool IsAutoUpgradeSupported() 
        {
            return PlatformIdentifier.IsWindows() || PlatformIdentifier.IsMac();
        }

        /// <summary>
        /// Registering with the updater is what makes OnNewVersion fire for this instance, so
        /// Dispose must be called to unregister it. The bar is also given a back reference so its
        /// buttons can call CancelDownload, DownloadNewVersion or RestartAndUpgrade.
        /// </summary>
        public NewVersionNotificationLogic(
            IPushNotification pushNotification,
            IDownloadNewVersionBar downloadNewVersionBar,
            IApplicationCloser applicationCloser,
            NewVersionUpdater.INewVersionUpdater newVersionUpdater,
            AppToStartAfterUpgrade appToStartAfterUpgrade,
            DownloadTask.IDownloadTask downloadTask)
        {
            mPushNotification = pushNotification;
            mDownloadNewVersionBar = downloadNewVersionBar;
            mApplicationCloser = applicationCloser;
            mNewVersionUpdater = newVersionUpdater;
            mAppToStartAfterUpgrade = appToStartAfterUpgrade;
            mDownloadTask = downloadTask;

            newVersionUpdater.RegisterNotify(this);

            if (downloadNewVersionBar != null)
                downloadNewVersionBar.SetNewVersionNotificationLogic(this);
        }

        /// <summary>
        /// A null response means there is nothing newer, so any visible prompt is hidden. When the
        /// installer is already on disk, the install action looks up its path again at click time
        /// rather than capturing it now.
        /// </summary>
        void UpdatePushNotification(NewVersionResponse newVersion, bool isNewVersionDownloaded)
        {
            if (mPushNotification == null)
                return;

            if (newVersion == null)
            {
                mPushNotification.Hide();
                return;
            }

            if (isNewVersionDownloaded)
            {
                mPushNotification.ShowForInstall(
                    () => RestartAndUpgrade(newVersion, mAppToStartAfterUpgrade));
                return;
            }

            mPushNotification.ShowForUpdate();
        }

        /// <summary>
        /// Cancelling only signals the token; the running download's completion delegate sees the
        /// request, deletes the partial installer and offers the update again.
        /// </summary>
        public void CancelDownload()
        {
            if (mDownloadCancellationTokenSource != null)
                mDownloadCancellationTokenSource.Cancel();

            if (mDownloadNewVersionBar != null)
                mDownloadNewVersionBar.IsVisible = false;
        } 

        /// <summary>
        /// Works from the updater's cached response. If the download task has no installer on disk
        /// for that URL, this starts a download instead of installing, and the user must trigger
        /// the install again once it finishes.
        /// </summary>
        public void RestartAndUpgrade()
        {
            var newVersion = mNewVersionUpdater.GetCachedNewVersion();

            if (newVersion == null)
            {
                mLog.Error("An error occurred while running restart and upgrade, tried to upgrade without having fetched a new version.");
                return;
            }

            if (!mDownloadTask.GetDownloadedInstallerPath(
                newVersion.GetInstallerUrl(),
                out string downloadedInstallerPath,
                out long downloadedInstallerExpectedLength))
            {
                DownloadNewVersion(
                    mNewVersionUpdater.GetCachedNewVersion(),
                    mDownloadTask);
                return;
            }

            RestartAndUpgrade(downloadedInstallerPath, downloadedInstallerExpectedLength, mAppToStartAfterUpgrade);
        }

        /// <summary>
        /// Turns a progress snapshot into the text and percentage the download bar displays.
        /// </summary>
        static class GetProgress
        {
            internal static string Text(Progress.ProgressData currentProgress)
            {
                if (currentProgress.FinishedDownloading)
                    return GetFinishedDownloadingProgressText();

                return GetDownloadingProgressText(currentProgress);
            }

            /// <summary>
            /// Integer percentage clamped to 100. For example, 512 of 2048 bytes gives 512*100/2048
            /// = 25, and a Completed that exceeds Total still shows 100. An unknown total of zero
            /// shows 100 once finished and 0 before, which avoids dividing by zero.
            /// </summary>
            internal static long Percentage(Progress.ProgressData currentProgress)
            {
                if (currentProgress.Total == 0)
                    return currentProgress.FinishedDownloading ? 100 : 0;

                long result = currentProgress.Completed * 100 / currentProgress.Total;
                if (result > 100)
                    result = 100;

                return result;
            }

            static string GetDownloadingProgressText(Progress.ProgressData currentProgress)
            {
                return string.Format(
                    PlasticLocalization.GetString(PlasticLocalization.Name.NewReleaseProgressDownloading),
                    SizeConverter.ConvertToSizeStringKeepingDecimals(currentProgress.Completed),
                    SizeConverter.ConvertToSizeStringKeepingDecimals(currentProgress.Total),
                    GetRemainingTime(currentProgress));
            }

            /// <summary>
            /// Estimates the time left by scaling the elapsed ticks by the ratio of remaining to
            /// completed bytes. For example, 4000 elapsed, 25 of 100 done gives 4000*75/25 = 12000.
            /// Nothing completed yet reports zero rather than dividing by zero.
            /// </summary>
            static string GetRemainingTime(Progress.ProgressData currentProgress)
            {
                long elapsedTime = Environment.TickCount - currentProgress.StartedAt;

                if (currentProgress.Completed == 0)
                    return Codice.Client.Common.TimeConverter.ConvertToTimeString(0);

                long result = elapsedTime * (currentProgress.Total - currentProgress.Completed) / currentProgress.Completed;

                return Codice.Client.Common.TimeConverter.ConvertToTimeString(result);
            }

            static string GetFinishedDownloadingProgressText()
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.NewReleaseProgressDownloadFinished);
            }
        }

        /// <summary>
        /// A visible bar means a download is already running or a restart prompt is already
        /// showing, so a second request is ignored.
        /// </summary>
        public void DownloadNewVersion()
        {
            if (mDownloadNewVersionBar.IsVisible)
                return;

            mPushNotification.NotifyDownloadNewVersionStarted();

            DownloadNewVersion(
                mNewVersionUpdater.GetCachedNewVersion(),
                mDownloadTask);
        }

        /// <summary>
        /// Cancels first so an in-flight download stops before this instance stops receiving
        /// updater notifications.
        /// </summary>
        public void Dispose()
        {
            CancelDownload();

            mNewVersionUpdater.UnregisterNotify(this);
        }

        /// <summary>
        /// A downloaded installer also reopens the bar in its restart state, so the install can be
        /// reached from the bar as well as from the notification.
        /// </summary>
        void NewVersionUpdater.INewVersionNotify.OnNewVersion(
            NewVersionResponse newVersion,
            bool isNewVersionDownloaded)
        {
            UpdatePushNotification(newVersion, isNewVersionDownloaded);

            if (isNewVersionDownloaded)
                ShowDownloadNewVersionBar(newVersion);
        }

        void ShowDownloadNewVersionBar(NewVersionResponse newVersion)
        {
            mDownloadNewVersionBar.UpdateProgressText(
                 PlasticLocalization.GetString(
                    PlasticLocalization.Name.NewReleaseProgressRestartAndUpgrade,
                        newVersion.Version),
                 true);

            mDownloadNewVersionBar.ShowRestartAndUpgradeButton();
            mDownloadNewVersionBar.IsVisible = true;
        }

        /// <summary>
        /// A running download task makes this a no-op. Otherwise it resets and shows the bar, hides
        /// the notification, and replaces the shared cancellation source so CancelDownload targets
        /// this download. The download runs on a worker inside a modal waiter: the first delegate
        /// downloads, the second runs once on completion, and the third refreshes the bar
        /// periodically from the shared Progress object.
        /// </summary>
        void DownloadNewVersion(NewVersionResponse newVersion, DownloadTask.IDownloadTask downloadTask)
        {
            if (downloadTask.DownloadInProgress())
                return;

            mDownloadNewVersionBar.Reset();
            mDownloadNewVersionBar.IsVisible = true;
            mPushNotification.Hide();

            string releaseUri = newVersion.GetInstallerUrl();
            Progress progress = new Progress();
            mDownloadCancellationTokenSource = new CancellationTokenSource();

            string downloadedInstallerPath = null;
            long downloadedInstallerExpectedLength = 0;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    downloadedInstallerPath = downloadTask.Download(
                        releaseUri,
                        progress,
                        mDownloadCancellationTokenSource.Token,
                        out downloadedInstallerExpectedLength);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // A failed download leaves the bar visible with the error message and does not
                    // re-show the notification.
                    if (waiter.Exception != null)
                    {
                        mDownloadNewVersionBar.ShowError(waiter.Exception.Message);
                        return;
                    }

                    // Marked finished before taking the snapshot, so the bar shows the finished
                    // text and, for an unknown total, 100 percent.
                    progress.SetFinished();

                    Progress.ProgressData currentProgress = progress.CurrentProgress;

                    mDownloadNewVersionBar.UpdateProgressText(
                        GetProgress.Text(currentProgress),
                        currentProgress.FinishedDownloading);

                    mDownloadNewVersionBar.UpdateProgressPercentage(
                        (int)GetProgress.Percentage(currentProgress));

                    // A cancelled download that still produced a file is deleted, so it cannot
                    // later be found and installed as if complete.
                    if (downloadedInstallerPath != null && mDownloadCancellationTokenSource.IsCancellationRequested)
                    {
                        File.Delete(downloadedInstallerPath);
                        mPushNotification.ShowForUpdate();
                        return;
                    }

                    // No installer path without an exception is treated like a cancellation: the
                    // user is offered the update again.
                    if (downloadedInstallerPath == null)
                    {
                        mPushNotification.ShowForUpdate();
                        return;
                    }

                     // Success switches the bar to restart mode; the install action captures this
                     // download's path and expected length rather than looking them up again.
                     mDownloadNewVersionBar.UpdateProgressText(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.NewReleaseProgressRestartAndUpgrade,
                            newVersion.Version),
                        true);
                    mDownloadNewVersionBar.ShowRestartAndUpgradeButton();
                    mPushNotification.ShowForInstall(
                        () => RestartAndUpgrade(downloadedInstallerPath, downloadedInstallerExpectedLength, mAppToStartAfterUpgrade));
                },
                /*progressControl*/ delegate
                {
                    Progress.ProgressData currentProgress = progress.CurrentProgress;

                    mDownloadNewVersionBar.UpdateProgressText(
                        GetProgress.Text(currentProgress),
                        currentProgress.FinishedDownloading);

                    mDownloadNewVersionBar.UpdateProgressPercentage(
                        (int)GetProgress.Percentage(currentProgress));
                });
        }

        /// <summary>
        /// Runs when the install action is taken from a notification raised by OnNewVersion. If the
        /// installer has gone from disk since then, a new download starts instead.
        /// </summary>
        void RestartAndUpgrade(NewVersionResponse newVersion, AppToStartAfterUpgrade appToStartAfterUpgrade)
        {
            if (!mDownloadTask.GetDownloadedInstallerPath(
                newVersion.GetInstallerUrl(),
                out string downloadedInstallerPath,
                out long downloadedInstallerExpectedLength))
            {
                DownloadNewVersion(
                    mNewVersionUpdater.GetCachedNewVersion(),
                    mDownloadTask);
                return;
            }

             RestartAndUpgrade(downloadedInstallerPath, downloadedInstallerExpectedLength, appToStartAfterUpgrade); 
        }

        /// <summary>
        /// A zipped installer must unpack to exactly one file of the expected archive length;
        /// otherwise the download is redone. If the closer returns false the app stays open and
        /// nothing is launched. Installer launch errors are only logged, because by then the app
        /// has been asked to close.
        /// </summary>
        void RestartAndUpgrade(string downloadedInstallerPath, long downloadedInstallerExpectedLength, AppToStartAfterUpgrade appToStartAfterUpgrade)
        {
            string zipDestinationFile = null;
            if (IsZipFile(downloadedInstallerPath)
            && !TryDecompressZipIntoSingleFile(downloadedInstallerPath, downloadedInstallerExpectedLength, out zipDestinationFile))
            {
                DownloadNewVersion(
                    mNewVersionUpdater.GetCachedNewVersion(),
                    mDownloadTask);
                return;
            }

            if (!mApplicationCloser.Close())
                return;

            try
            {
                // The extracted file, when there is one, replaces the archive as the thing to run.
                RunInstaller(zipDestinationFile ?? downloadedInstallerPath, appToStartAfterUpgrade); 
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("An error occurred while running the Unity VCS installer '{0}': {1}", downloadedInstallerPath, ex.Message);
                mLog.DebugFormat("Stacktrace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// On any other platform nothing runs, although the application has already been closed by
        /// the caller.
        /// </summary>
        void RunInstaller(string installerFilePath, AppToStartAfterUpgrade appToStartAfterUpgrade)
        {
            if (PlatformIdentifier.IsWindows())
            {
                RunWindowsInstaller(installerFilePath, appToStartAfterUpgrade);
                return;
            }

            if (PlatformIdentifier.IsMac())
            {
                RunMacOSInstaller(installerFilePath, appToStartAfterUpgrade);
                return;
            }
        }

        /// <summary>
        /// Launches the installer with "open" through bash, wrapped in nohup and backgrounded, so
        /// it keeps running after this process exits. For the tray app, a token file is created
        /// before the process starts so the installer can see it; a failure to create it is logged
        /// and the install goes ahead.
        /// </summary>
        static void RunMacOSInstaller(string installerFilePath, AppToStartAfterUpgrade appToStartAfterUpgrade)
        {
            ProcessProvider.IProcess process = ProcessProvider.CreateProcess();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = "bash";
            process.StartInfo.Arguments = "-c \"nohup open " + QuoteForShell(installerFilePath) + "\" &";

            mLog.DebugFormat(
                "About to run installer: [{0} {1}]",
                process.StartInfo.FileName,
                process.StartInfo.Arguments);

            if (appToStartAfterUpgrade == AppToStartAfterUpgrade.UnityVCSTray)
            {
                try
                {
                    File.Create(TOKEN_UNATTENDED_VCSTRAY_INSTALL_MACOS);
                    mLog.DebugFormat("Created token file [{0}] to signal the installer it has to run VCS Tray at the end of the install.", TOKEN_UNATTENDED_VCSTRAY_INSTALL_MACOS);
                }
                catch (Exception ex)
                {
                    mLog.ErrorFormat("Unable to create token file [{0}] to signal the installer it has to run VCS Tray at the end of the install. {1}", TOKEN_UNATTENDED_VCSTRAY_INSTALL_MACOS, ex.Message);
                }
            }

            process.Start();
        }

        /// <summary>
        /// Single-quotes the path for bash, turning each ' into '\'' so it closes, escapes and
        /// reopens the quote; for example it's becomes 'it'\''s'. Double quotes are
        /// backslash-escaped too, because the whole command sits inside a double-quoted -c
        /// argument. A null path becomes an empty quoted string.
        /// </summary>
        static string QuoteForShell(string path)
        {
            if (path == null)
                return "''";

            return "'" + path.Replace("'", "'\\''").Replace("\"", "\\\"") + "'";
        }

        /// <summary>
        /// The enum name is lower-cased for the installer flag, so UnityVCSTray is passed as
        /// unityvcstray.
        /// </summary>
        static void RunWindowsInstaller(string installerFilePath, AppToStartAfterUpgrade appToStartAfterUpgrade)
        {
            var forceAppToStartAfterUnattendedInstal = appToStartAfterUpgrade.ToString().ToLowerInvariant();

            ProcessProvider.IProcess process = ProcessProvider.CreateProcess();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = installerFilePath;
            process.StartInfo.Arguments = "--mode unattended --unattendedmodeui minimalWithDialogs --forcetostartappafterunattendedinstall " + forceAppToStartAfterUnattendedInstal;

            mLog.DebugFormat(
                "About to run installer: [{0} {1}]",
                process.StartInfo.FileName,
                process.StartInfo.Arguments);

            process.Start();
        }

        /// <summary>
        /// Case-insensitive, so both .zip and .ZIP count.
        /// </summary>
        static bool IsZipFile(string fileName)
        {
            return Path.GetExtension(fileName).Equals(ZIP_EXTENSION, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The archive is opened with no sharing, and the expected length is compared with the
        /// archive file's length, not the extracted size. A stale file at the destination is
        /// removed before extraction. Any exception deletes a half-written destination and reports
        /// failure; File.Exists returns false for the null destination when the failure happens
        /// before it is set.
        /// </summary>
        static bool TryDecompressZipIntoSingleFile(string zipFile, long expectedFileSize, out string destinationFile)
        {
            destinationFile = null;

            try
            {
                using (var fileStream = File.Open(zipFile, FileMode.Open, FileAccess.Read, FileShare.None))
                using (ZipArchive archive = new ZipArchive(fileStream))
                {
                    if (archive.Entries.Count != 1 || expectedFileSize != fileStream.Length)
                    {
                        mLog.Error("An error occurred when validating the installer, invalid contents.");
                        return false;
                    }

                    destinationFile = GetFileNameWithoutZipExtension(zipFile);
                    if (File.Exists(destinationFile))
                        File.Delete(destinationFile);

                    archive.Entries[0].ExtractToFile(destinationFile, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("An error occurred while extracting the Unity VCS installer '{0}': {1}", zipFile, ex.Message);
                mLog.DebugFormat("Stacktrace: {0}", ex.StackTrace);

                if (File.Exists(destinationFile))
                    File.Delete(destinationFile);

                return false;
            }
        }

        /// <summary>
        /// Removes only the last extension, so setup.pkg.zip becomes setup.pkg.
        /// </summary>
        static string GetFileNameWithoutZipExtension(string destinationFile)
        {
            return Path.ChangeExtension(destinationFile, null);
        }

        /// <summary>
        /// Replaced on every download; CancelDownload and the completion delegate read the current
        /// value.
        /// </summary>
        CancellationTokenSource mDownloadCancellationTokenSource;

        IPushNotification mPushNotification;
        IDownloadNewVersionBar mDownloadNewVersionBar;
        IApplicationCloser mApplicationCloser;
        NewVersionUpdater.INewVersionUpdater mNewVersionUpdater;
        AppToStartAfterUpgrade mAppToStartAfterUpgrade;
        DownloadTask.IDownloadTask mDownloadTask;

        /// <summary>
        /// Checked by the macOS installer as a signal to start the tray app after an unattended
        /// install.
        /// </summary>
        const string TOKEN_UNATTENDED_VCSTRAY_INSTALL_MACOS = "/tmp/uvcs_unattended_vcstray.token";

        static readonly ILog mLog = LogManager.GetLogger("NewVersionNotificationLogic");
        const string ZIP_EXTENSION = ".zip";
    }
}
