/*
 * Opens a code review window from a link: the link is parsed into window parameters, a feature-use
 * event is tracked for its repository, and the parameters go to the launcher.
 */
using Codice.Client.Common.EventTracking;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class LaunchMergeRequestWindow
    {
        public interface ILauncher
        {
            void LaunchCodeReview(LaunchCodeReviewParameters.WindowParameters crParams);
        }

        public static void FromPlasticLink(
            string plasticlink,
            ILauncher launcher)
        {
            LaunchCodeReviewParameters.WindowParameters crParams =
                LaunchCodeReviewParameters.FromPlasticLink(plasticlink);

            TrackFeatureUseEvent.For(
                crParams.RepSpec,
                "click code review plastic link");

            launcher.LaunchCodeReview(crParams);
        }
    }
}
