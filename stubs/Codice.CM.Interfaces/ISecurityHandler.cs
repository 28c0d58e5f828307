// Stand-in for ISecurityHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface ISecurityHandler
    {
        SecurityMember[] GetUsers(string serverSideFilter);

        SecurityMember[] GetGroups(string serverSideFilter);

        SecurityMember[] GetSecurityMembers(string serverSideFilter);

        SecurityMember[] GetGroupMembers(string groupName, bool solveGroupMembersRecursively);

        SecurityMember GetSecurityMemberFromName(string name);

        SEID GetSEIDFromName(string name, bool isGroup);

        void CalculateAcl(ObjectInfo obj, out AclInfo aclInfo, out AclEntry[] calculatedPermissions, out bool bIsOwner);

        SEID GetOwner(ObjectInfo obj);

        IList<SecuredPathInfo> GetSecuredPaths(RepId repId, string path, string tag, long[] brIds);

        void SetPermissions(ObjectInfo obj, SEID seid, Permissions granted, Permissions denied, Permissions overrideGranted, Permissions overrideDenied);

        void RemovePermissions(ObjectInfo obj, SEID seid);

        bool IsAdministrator(SEID seid);
    }
}
