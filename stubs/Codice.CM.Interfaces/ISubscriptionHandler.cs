// Stand-in for ISubscriptionHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface ISubscriptionHandler
    {
        ObjectSubscriptionInfo GetObjectSubscription(RepId id, ObjectType objectType, long objectId, SEID user);

        ObjectSubscriptionInfo CreateObjectSubscription(RepId id, ObjectType objectType, long objectId, ObjectSubscriptionReason reason, SEID user);

        ObjectSubscriptionInfo UpdateObjectSubscription(RepId id, ObjectType objectType, long objectId, ObjectSubscriptionReason reason, SEID user);
    }
}
