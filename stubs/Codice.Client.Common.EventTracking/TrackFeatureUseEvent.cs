// Stand-in for the product's client core (Codice.Client.Common.EventTracking): telemetry, records nothing outside the process (a debug log line).
using Codice.CM.Common;
using Codice.LogWrapper;
using CodiceApp.EventTracking;

namespace Codice.Client.Common.EventTracking
{
    public static class TrackFeatureUseEvent
    {
        public static void For(EventCloudOrganizationInfo organization, string feature)
        {
            mLog.DebugFormat("Feature used: {0}", feature);
        }

        public static void For(RepositorySpec repSpec, string feature)
        {
            mLog.DebugFormat("Feature used: {0}", feature);
        }

        static readonly ILog mLog = LogManager.GetLogger("TrackFeatureUseEvent");
    }
}
