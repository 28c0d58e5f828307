// Stand-in for EventWithExtraInfo of the product's telemetry (CodiceApp.EventTracking.Plastic): an event and its details.
namespace CodiceApp.EventTracking.Plastic
{
    public class EventWithExtraInfo
    {
        public EventWithExtraInfo(string name, string extraInfo)
        {
            Name = name;
            ExtraInfo = extraInfo;
        }

        public readonly string Name;
        public readonly string ExtraInfo;
    }
}
