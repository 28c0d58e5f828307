// Stand-in for the product's repository server (Codice.CM.Server): the subscription handler, over the in-process review store.
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class SubscriptionHandler : ISubscriptionHandler
    {
        public ObjectSubscriptionInfo GetObjectSubscription(RepId id, ObjectType objectType, long objectId, SEID user)
        {
            return CodeReviewStore.Get().GetSubscription(id, objectType, objectId, user);
        }

        public ObjectSubscriptionInfo CreateObjectSubscription(RepId id, ObjectType objectType, long objectId, ObjectSubscriptionReason reason, SEID user)
        {
            return CodeReviewStore.Get().SetSubscription(id, objectType, objectId, reason, user, true);
        }

        public ObjectSubscriptionInfo UpdateObjectSubscription(RepId id, ObjectType objectType, long objectId, ObjectSubscriptionReason reason, SEID user)
        {
            return CodeReviewStore.Get().SetSubscription(id, objectType, objectId, reason, user, false);
        }
    }
}
