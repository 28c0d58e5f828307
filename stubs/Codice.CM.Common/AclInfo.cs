// Stand-in for AclInfo of the client core (Codice.CM.Common): the ACL of an object and the ACLs it inherits.
namespace Codice.CM.Common
{
    public class AclInfo
    {
        public ObjectInfo CreatorObject;
        public AclEntry[] Entries;
        public AclInfo[] Inheritance;
    }
}
