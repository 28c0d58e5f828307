/*
 * Opens a notification action's URL in the browser and, only for the contact support action,
 * tracks a click event asynchronously. CloudServerInfo carries the server, profile and cloud flag
 * that the tracking lambda uses to resolve the organization. Both lambdas are handed unevaluated
 * to TrackEvent.Async rather than being computed here.
 */
using CodiceApp.EventTracking.Plastic;
using CodiceApp.EventTracking;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Utils;
using PlasticGui.Configuration.CloudEdition;

namespace PlasticGui.WorkspaceWindow.NotificationBar
{
    public class CloudServerInfo
    {
        public string CloudServer;
        public ServerProfile ServerProfile;
        public bool IsCloudServer;
    }

    public static class LaunchNotificationAction
    {
        public static void For(
            CloudServerInfo cloudServerInfo,
            string actionUrl,
            bool isContactSupportAction)
        {
            OpenBrowser.TryOpen(actionUrl);

            if (!isContactSupportAction)
                return;

            TrackEvent.Async(EventType.Click,
                () => GetCloudOrganization.FromOrganizationInfo(
                    CloudOrganizationName.GetFromCloudServer(
                        cloudServerInfo.CloudServer),
                        cloudServerInfo.ServerProfile,
                        cloudServerInfo.IsCloudServer),
                () => new EventWithExtraInfo(EventName.ContactSupport, null));
        }
    }
}
