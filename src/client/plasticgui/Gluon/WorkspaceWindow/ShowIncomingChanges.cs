/*
 * Records a feature-use event against the workspace's repository spec, then asks the view switcher
 * to show the incoming changes view.
 */
using Codice.CM.Common;
using Codice.Client.Common.EventTracking;

namespace PlasticGui.Gluon.WorkspaceWindow
{
    public static class ShowIncomingChanges
    {
        public static void FromNotificationBar(
            WorkspaceInfo wkInfo, IGluonViewSwitcher switcher)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(wkInfo),
                "incoming changes from notification");

            switcher.ShowIncomingChangesView();
        }
    }
}
