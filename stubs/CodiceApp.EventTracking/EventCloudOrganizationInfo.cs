// Stand-in for EventCloudOrganizationInfo of the client core (CodiceApp.EventTracking), which is not part of this project.
namespace CodiceApp.EventTracking
{
    public class EventCloudOrganizationInfo
    {
    }
}
