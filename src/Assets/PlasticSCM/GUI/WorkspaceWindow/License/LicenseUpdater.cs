/*
 * Fetches license data from the server of a workspace's repository and passes it to registered
 * listeners, retrying every 5 seconds while the fetch fails. Start runs the server calls through a
 * thread waiter. Its after-operation delegate logs any failure, schedules a retry and then
 * notifies every listener. mRunning stops a second Start from overlapping one in progress. Dispose
 * cancels the shared token, so a pending retry stops and later Start calls return at once.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.License
{
    public class LicenseUpdater
    {
        public interface ILicenseListener
        {
            /// <summary>
            /// Called after each fetch attempt. licenseData is null when the attempt failed, and
            /// server stays empty if the repository lookup itself failed.
            /// </summary>
            void Update(LicenseData licenseData, string server);
        }

        public LicenseUpdater(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
            mLicenseListeners = new List<ILicenseListener>();
            mCancellationTokenSource = new CancellationTokenSource();
        }

        public void AddListener(ILicenseListener listener)
        {
            mLicenseListeners.Add(listener);
        }

        public void Start()
        {
            // Once Dispose has cancelled the token, no new fetch starts, including one from a
            // retry that was already scheduled.
            if (mCancellationTokenSource.IsCancellationRequested)
                return;

            if (mRunning)
                return;
            mRunning = true;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            LicenseData licenseNotificationData = null;
            string server = string.Empty;
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    server = Codice.Client.BaseCommands.Plastic.API.GetRepositorySpec(mWkInfo).Server;
                    licenseNotificationData = Codice.Client.BaseCommands.Plastic.API.GetLicenseData(server);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Cleared before the retry is scheduled, so the delayed Start call is not
                    // rejected as overlapping.
                    mRunning = false;

                    SocketException socketException = waiter.Exception as SocketException;
                    if (socketException != null)
                    {
                        mLog.Error($"Could not connect to server: { socketException.Message}. Error code: { socketException.SocketErrorCode}");
                        mLog.Debug("Stack trace:\n" + socketException.StackTrace);

                        // Connection failures and other failures both retry; they differ only in
                        // what is logged.
                        RetryServerConnectionAsync();
                    }
                    else
                    {
                        System.Exception exception = waiter.Exception;
                        if(exception != null)
                        {
                            mLog.Error("License data could not be retrieved: " + exception.Message);
                            mLog.Debug("Stack trace:\n" + exception.StackTrace);
                            RetryServerConnectionAsync();
                        }
                    }

                    // Listeners are notified on success and failure alike, with whatever values
                    // the background delegate captured.
                    foreach (ILicenseListener listener in mLicenseListeners)
                    {
                        listener.Update(licenseNotificationData, server);
                    }
                });
        }

        public void Dispose()
        {
            mCancellationTokenSource.Cancel();
            mLicenseListeners.Clear();
        }

        async void RetryServerConnectionAsync()
        {
            try
            {
                // When Dispose cancels the token, the delay throws TaskCanceledException. It is
                // swallowed, so the retry simply ends.
                await Task.Delay(RETRY_LICENSE_PERIOD, mCancellationTokenSource.Token);
                Start();
            }
            catch (TaskCanceledException) { }
        }

        bool mRunning;
        readonly WorkspaceInfo mWkInfo;
        readonly List<ILicenseListener> mLicenseListeners;
        readonly CancellationTokenSource mCancellationTokenSource;

        const int RETRY_LICENSE_PERIOD = 5*1000; //ms

        static readonly ILog mLog = LogManager.GetLogger("LicenseUpdater");
    }
}
