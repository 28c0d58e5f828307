// Stand-in for ObjectSubscriptionReason of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public enum ObjectSubscriptionReason
    {
        AllEvents,
        AllFlags,
        None
    }
}
