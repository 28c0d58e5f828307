// Stand-in for EventType of the product's telemetry (CodiceApp.EventTracking.Plastic): kinds of events.
namespace CodiceApp.EventTracking.Plastic
{
    public enum EventType
    {
        Click,
        PlasticGUIEvent
    }
}
