// Stand-in for the product's client core (Codice.Client.Common.EventTracking): telemetry, records nothing.
namespace Codice.Client.Common.EventTracking
{
    public static class TrackFeatureUseEvent
    {
        public static void For(Codice.CM.Common.RepositorySpec repSpec, string featureName)
        {
        }
    }
}
