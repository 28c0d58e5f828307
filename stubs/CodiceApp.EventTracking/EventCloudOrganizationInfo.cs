// Stand-in for EventCloudOrganizationInfo of the product's telemetry (CodiceApp.EventTracking): the organization an event is about.
namespace CodiceApp.EventTracking
{
    public class EventCloudOrganizationInfo
    {
        public EventCloudOrganizationInfo(string organization)
        {
            Organization = organization;
        }

        public readonly string Organization;

        public static implicit operator EventCloudOrganizationInfo(string organization)
        {
            return new EventCloudOrganizationInfo(organization);
        }
    }
}
