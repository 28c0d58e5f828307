// Stand-in for the product's client core (Codice.Client.Common.EventTracking): telemetry, records nothing.
using Codice.CM.Common;

namespace Codice.Client.Common.EventTracking
{
    public static class TrackFeatureUseEvent
    {
        public static void For(RepositorySpec repSpec, string featureId)
        {
        }
    }
}
