/*
 * Keeps a notification bar filled with the help actions that a cloud organization offers for the
 * current workspace. SetWorkspace and an hourly timer both run DoUpdate, which copies the
 * workspace under mLock, resolves the cloud server and profile, and queries the web API inside a
 * modal thread waiter. The completion step drops the result if the workspace was replaced in the
 * meantime. Otherwise it sets the bar's actions, clears them, or logs an error. mLock guards
 * mWkInfo and mTimer, which are used by the timer, SetWorkspace, Start and Stop.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Common.WebApi;
using Codice.Client.Common.WebApi.Responses;
using Codice.CM.Common;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.NotificationBar
{
    public class NotificationBarUpdater
    {
        /// <summary>
        /// Source of the default cloud server and of the server profiles used by
        /// GetCloudServerInfoFromWorkspace; NotificationBarConfig reads them from the GUI config,
        /// the client config and the connection's profile manager.
        /// </summary>
        public interface INotificationBarConfig
        {
            string GetDefaultCloudServer();
            ServerProfile GetDefaultProfile();
            ServerProfile GetProfileForServer(string server);
        }

        public class NotificationBarConfig : NotificationBarUpdater.INotificationBarConfig
        {
            string NotificationBarUpdater.INotificationBarConfig.GetDefaultCloudServer()
            {
                return PlasticGuiConfig.Get().Configuration.DefaultCloudServer;
            }

            ServerProfile NotificationBarUpdater.INotificationBarConfig.GetDefaultProfile()
            {
                return ClientConfig.Get().GetDefaultProfile();
            }

            ServerProfile NotificationBarUpdater.INotificationBarConfig.GetProfileForServer(
                string server)
            {
                return CmConnection.Get().GetProfileManager().GetProfileForServer(server);
            }
        }

        public NotificationBarUpdater(
            INotificationBar notificationBar,
            IPlasticWebRestApi api,
            IPlasticTimerBuilder timerBuilder,
            INotificationBarConfig config,
            string applicationName,
            string clientVersion,
            string platform)
        {
            mNotificationBar = notificationBar;
            mApi = api;
            mTimerBuilder = timerBuilder;
            mConfig = config;
            mApplicationName = applicationName;
            mClientVersion = clientVersion;
            mPlatform = platform;
        }

        public void SetWorkspace(WorkspaceInfo wkInfo)
        {
            lock (mLock)
            {
                mWkInfo = wkInfo;
            }

            // The update runs at once instead of waiting for the next timer tick, so a workspace
            // change shows up on the bar immediately.
            DoUpdate();
        }

        public void Start()
        {
            lock (mLock)
            {
                // A second Start while a timer exists does nothing. Stop sets the timer back to
                // null, so a later Start can build a new one.
                if (mTimer != null)
                    return;

                mTimer = mTimerBuilder.Get(
                    false,
                    ONE_HOUR_IN_MILLISECONDS,
                    DoUpdate);

                mTimer.Start();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public void Stop()
        {
            lock (mLock)
            {
                if (mTimer == null)
                    return;

                mTimer.Stop();
                mTimer = null;
            }
        }

        void DoUpdate()
        {
            WorkspaceInfo currentWkInfo = null;
            lock (mLock)
            {
                currentWkInfo = mWkInfo;
            }

            // With no workspace set there is nothing to look up, so the bar is left as it is.
            if (currentWkInfo == null)
                return;

            CloudServerInfo cloudServerInfo = null;
            CloudOrganizationHelpActionsResponse response = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                delegate
                {
                    cloudServerInfo = GetCloudServerInfoFromWorkspace(
                        currentWkInfo, mConfig);

                    // A null result means the server is neither a cloud server nor a usable local
                    // setup; response then stays null and the completion step clears the bar.
                    if (cloudServerInfo == null)
                        return;

                    response = GetResponse(
                        cloudServerInfo, mApi,
                        mApplicationName, mClientVersion, mPlatform);
                },
                delegate
                {
                    lock (mLock)
                    {
                        // SetWorkspace may have run while the request was in flight; results for a
                        // replaced workspace are discarded so they cannot overwrite the newer
                        // update.
                        if (!object.ReferenceEquals(currentWkInfo, mWkInfo))
                            return;
                    }

                    // On an exception the bar keeps its previous actions; the failure is only
                    // written to the log.
                    if (waiter.Exception != null)
                    {
                        mLog.ErrorFormat(
                            "Error updating notification bar: {0}", waiter.Exception);
                        mLog.DebugFormat(
                            "Stack trace: {0}", waiter.Exception.StackTrace);
                    }
                    else if (response == null)
                    {
                        ClearNotification(mNotificationBar);
                    }
                    else if (response.Error != null)
                    {
                        ClearNotification(mNotificationBar);
                        mLog.ErrorFormat(
                            "Error updating notification bar: {0}", response.Error.Message);
                    }
                    else
                        mNotificationBar.SetActions(cloudServerInfo,
                            response.Subscription, response.Contact);
                });
        }

        /// <summary>
        /// Picks the cloud server to ask. A cloud server is used as is, with its own profile or
        /// else the default one. A server named exactly "local" falls back to the configured
        /// default cloud server and default profile, with IsCloudServer false. Any other server, or
        /// a missing server or profile, yields null. For example, "local" with a default cloud
        /// server and a default profile set gives that server and IsCloudServer false.
        /// </summary>
        public static CloudServerInfo GetCloudServerInfoFromWorkspace(
            WorkspaceInfo wkInfo,
            INotificationBarConfig config)
        {
            CloudServerInfo cloudServerInfo = new CloudServerInfo();

            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            if (!CmConnection.Get().IsCloud(repSpec.Server))
            {
                if (!IsLocalServer(repSpec.Server))
                    return null;

                cloudServerInfo.CloudServer = config.GetDefaultCloudServer();

                if (string.IsNullOrEmpty(cloudServerInfo.CloudServer))
                    return null;

                cloudServerInfo.ServerProfile = config.GetDefaultProfile();
                if (cloudServerInfo.ServerProfile == null)
                    return null;

                cloudServerInfo.IsCloudServer = false;

                return cloudServerInfo;
            }

            cloudServerInfo.CloudServer = repSpec.Server;
            if (string.IsNullOrEmpty(cloudServerInfo.CloudServer))
                return null;

            cloudServerInfo.ServerProfile = config.GetProfileForServer(repSpec.Server) ??
                                            config.GetDefaultProfile();
            if (cloudServerInfo.ServerProfile == null)
                return null;

            cloudServerInfo.IsCloudServer = true;

            return cloudServerInfo;
        }

        static CloudOrganizationHelpActionsResponse GetResponse(
            CloudServerInfo cloudServerInfo,
            IPlasticWebRestApi api,
            string applicationName,
            string clientVersion,
            string platform)
        {
            // The token is built from the resolved profile and set on the shared api object before
            // the request, so each update sends credentials for the profile it just resolved.
            string token = CmConnection.Get().BuildWebApiTokenForCloudEditionForUser(
                cloudServerInfo.ServerProfile.Server,
                cloudServerInfo.ServerProfile.WorkingMode,
                cloudServerInfo.ServerProfile.SecurityConfig);

            api.SetToken(token);

            return api.GetCloudOrganizationHelpActions(
                cloudServerInfo.CloudServer,
                applicationName,
                clientVersion,
                platform);
        }

        void ClearNotification(INotificationBar notificationBar)
        {
            notificationBar.SetActions(null, null, null);
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "Local" is not treated as a local server.
        /// </summary>
        static bool IsLocalServer(string server)
        {
            return server.Equals("local", StringComparison.InvariantCulture);
        }

        readonly INotificationBar mNotificationBar;

        readonly IPlasticWebRestApi mApi;
        readonly IPlasticTimerBuilder mTimerBuilder;
        readonly INotificationBarConfig mConfig;

        readonly string mApplicationName;
        readonly string mClientVersion;
        readonly string mPlatform;

        readonly object mLock = new object();

        WorkspaceInfo mWkInfo;
        IPlasticTimer mTimer;

        /// <summary>
        /// One hour is 60 × 60 × 1000 ms.
        /// </summary>
        const int ONE_HOUR_IN_MILLISECONDS = 3600000;

        static readonly ILog mLog = LogManager.GetLogger("NotificationBarUpdater");
    }
}
