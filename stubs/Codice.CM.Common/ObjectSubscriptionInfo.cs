// Stand-in for ObjectSubscriptionInfo of the client core (Codice.CM.Common): a user's subscription to an object's e-mail notifications.
namespace Codice.CM.Common
{
    public class ObjectSubscriptionInfo
    {
        public ObjectType ObjectType;

        public long ObjectId;

        public SEID User;

        public ObjectSubscriptionReason Reason;
    }
}
