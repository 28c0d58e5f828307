// Stand-in for AclEntry of the client core (Codice.CM.Common): the permissions of one user or group in an ACL.
namespace Codice.CM.Common
{
    public class AclEntry
    {
        public SEID Seid;
        public Permission Perm = new Permission();
    }
}
