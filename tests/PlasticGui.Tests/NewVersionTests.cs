/*
 * Drives NewVersionUpdater and NewVersionNotificationLogic from a webrestapi.conf written into a
 * temporary config folder. A fake timer builder records the polling interval. A single Window fake
 * records the notification, download-bar and notify calls. The first test finds a newer release,
 * shows the update notice, and downloads the installer from a local file URI into the upgrade
 * folder. It then checks the per-version notification storage. The second test checks that a
 * release that is not newer yields no cached version until the current version is set lower.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using PlasticGui.NewVersion;
using Xunit;

namespace PlasticGui.Tests
{
    [Collection("ConfigFolder")]
    public class NewVersionTests
    {
        [Fact]
        public void NewerReleaseIsNotifiedAndItsInstallerDownloadedToTheUpgradeFolder()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                // The installer is a local file served through a file URI, so the download reads
                // from disk.
                string installer = Path.Combine(folder, "plasticscm-99.0.0.1.zip");
                File.WriteAllBytes(installer, new byte[] { 1, 2, 3, 4, 5 });
                File.WriteAllLines(Path.Combine(folder, "webrestapi.conf"), new[]
                {
                    "newversion=99.0.0.1",
                    "newversion.versionsbehind=3",
                    "newversion.downloadlink=" + new Uri(installer).AbsoluteUri
                });
                // The global WebRestAPI is replaced so the updater and the download use this
                // instance.
                Plastic.WebRestAPI = new PlasticWebRestApi();
                // Downloads are redirected under folder/temp, which is why the file is expected in
                // temp/plasticupgrade.
                DownloadTask.InitializeTempPathForTesting(Path.Combine(folder, "temp"));

                Window window = new Window();
                Timers timers = new Timers();
                NewVersionUpdater.INewVersionUpdater updater =
                    new NewVersionUpdater(Plastic.WebRestAPI, timers);
                NewVersionNotificationLogic logic = new NewVersionNotificationLogic(
                    window, window, null, updater,
                    NewVersionNotificationLogic.AppToStartAfterUpgrade.Plastic, DownloadTask.Get());
                try
                {
                    updater.Start();

                    // The updater asks for a timer every 3 × 60 × 60 × 1000 = 10,800,000 ms, three
                    // hours.
                    Assert.Equal(3 * 60 * 60 * 1000, timers.Interval);
                    Assert.Equal("99.0.0.1", updater.GetCachedNewVersion().Version);
                    // Window is passed as both the push notification and the download bar, so a
                    // single call list collects both.
                    Assert.Equal(new[] { "ShowForUpdate" }, window.Calls);

                    logic.DownloadNewVersion();

                    string downloaded = Path.Combine(folder, "temp", "plasticupgrade", "plasticscm-99.0.0.1.zip");
                    Assert.Equal(File.ReadAllBytes(installer), File.ReadAllBytes(downloaded));
                    Assert.True(DownloadTask.Get().IsNewVersionDownloaded(updater.GetCachedNewVersion().GetInstallerUrl()));
                    // The last progress report must be 100 percent.
                    Assert.Equal(100, window.Percentage);
                    Assert.Contains("ShowRestartAndUpgradeButton", window.Calls);
                    // Once the download finishes, the notification switches to its install form,
                    // and that is the final recorded call.
                    Assert.Equal("ShowForInstall", window.Calls[window.Calls.Count - 1]);

                    NewVersionNotificationStorage.SetLastTimeNotified("99.0.0.1", new DateTime(2026, 5, 1, 10, 0, 0));
                    NewVersionNotificationStorage.MarkAsViewed("99.0.0.1");
                    Assert.True(NewVersionNotificationStorage.IsAlreadyNotified("99.0.0.1"));
                    Assert.True(NewVersionNotificationStorage.IsMarkedAsViewed("99.0.0.1"));
                    // A version that was never notified reports DateTime.MinValue.
                    Assert.Equal(DateTime.MinValue, NewVersionNotificationStorage.GetLastTimeNotified("98.0.0.1"));
                }
                finally
                {
                    logic.Dispose();
                    updater.Dispose();
                    // DownloadTask is shared through a static Get, so its test state is reset in
                    // every case.
                    DownloadTask.CleanForTesting();
                }
            });
        }

        [Fact]
        public void NoNotificationWhenTheConfiguredReleaseIsNotNewer()
        {
            GuiHelpTests.WithConfigFolder(folder =>
            {
                File.WriteAllText(Path.Combine(folder, "webrestapi.conf"), "newversion=1.0.0.0\n");

                NewVersionUpdater updater = new NewVersionUpdater(new PlasticWebRestApi(), new Timers());
                Window window = new Window();
                ((NewVersionUpdater.INewVersionUpdater)updater).RegisterNotify(window);
                // Registering the window first lets it see every notify. With no current version,
                // the updater caches nothing and notifies with a null response, recorded as
                // "OnNewVersion:" with empty text.
                updater.OverrideCurrentVersion(null);

                Assert.Null(((NewVersionUpdater.INewVersionUpdater)updater).GetCachedNewVersion());
                Assert.Equal(new[] { "OnNewVersion:" }, window.Calls);

                updater.OverrideCurrentVersion("0.9.0.0");
                Assert.Equal(new[] { "OnNewVersion:", "OnNewVersion:1.0.0.0" }, window.Calls);
            });
        }

        /// <summary>
        /// Keeps the last requested interval for the assertion and returns a real PlasticTimer.
        /// </summary>
        class Timers : IPlasticTimerBuilder
        {
            internal int Interval;

            public IPlasticTimer Get(bool bModalMode, int interval, ThreadWaiter.TimerTick tick)
            {
                Interval = interval;
                return new PlasticTimer(interval, tick);
            }
        }

        /// <summary>
        /// Fake for all three interfaces. Only the calls the tests assert on are appended to Calls;
        /// progress is kept as the last percentage.
        /// </summary>
        class Window :
            NewVersionNotificationLogic.IPushNotification,
            NewVersionNotificationLogic.IDownloadNewVersionBar,
            NewVersionUpdater.INewVersionNotify
        {
            internal readonly List<string> Calls = new List<string>();
            internal int Percentage;

            public bool IsVisible { get; set; }
            public void ShowForUpdate() { Calls.Add("ShowForUpdate"); }
            public void ShowForInstall(Action installNewVersionAction) { Calls.Add("ShowForInstall"); }
            public void Hide() { }
            public void NotifyDownloadNewVersionStarted() { }
            public void Reset() { }
            public void UpdateProgressText(string text, bool isFinishedDownloading) { }
            public void UpdateProgressPercentage(int progressPercentage) { Percentage = progressPercentage; }
            public void ShowError(string text) { Calls.Add("ShowError:" + text); }
            public void ShowRestartAndUpgradeButton() { Calls.Add("ShowRestartAndUpgradeButton"); }
            public void SetNewVersionNotificationLogic(NewVersionNotificationLogic logic) { }

            public void OnNewVersion(NewVersionResponse response, bool isNewVersionDownloaded)
            {
                Calls.Add("OnNewVersion:" + (response == null ? string.Empty : response.Version));
            }
        }
    }
}
