// Stand-in for TrackEvent of the product's telemetry (CodiceApp.EventTracking.Plastic): records nothing outside
// the process (a debug log line with the event's name).
using System;

using Codice.LogWrapper;

namespace CodiceApp.EventTracking.Plastic
{
    public static class TrackEvent
    {
        public static void Async<TOrganization>(
            EventType type, Func<TOrganization> getOrganization, Func<EventWithExtraInfo> getEvent)
        {
            mLog.DebugFormat("Event {0}: {1}", type, getEvent().Name);
        }

        static readonly ILog mLog = LogManager.GetLogger("TrackEvent");
    }
}
