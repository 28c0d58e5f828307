// Stand-in for the repository server's security handler (Codice.CM.Server): the users of the in-process store (the user of the process, who owns it).
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class SecurityHandler : ISecurityHandler
    {
        public SecurityHandler(string server)
        {
            mServer = server;
        }

        public SecurityMember[] GetUsers(string serverSideFilter)
        {
            List<SecurityMember> result = new List<SecurityMember>();
            foreach (SEID user in RepositoryServer.Get().GetUsers())
            {
                string name = RepositoryServer.Get().GetUserName(user);
                if (string.IsNullOrEmpty(serverSideFilter) ||
                    name.IndexOf(serverSideFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    result.Add(new SecurityMember(user, name, false));
            }
            return result.ToArray();
        }

        public SecurityMember[] GetGroups(string serverSideFilter)
        {
            return new SecurityMember[0];
        }

        public SecurityMember[] GetSecurityMembers(string serverSideFilter)
        {
            return GetUsers(serverSideFilter);
        }

        public SecurityMember GetSecurityMemberFromName(string name)
        {
            foreach (SecurityMember member in GetUsers(null))
            {
                if (member.Name == name)
                    return member;
            }

            throw new InvalidOperationException(string.Format(
                "The user or group '{0}' does not exist on '{1}'.", name, mServer));
        }

        public SEID GetSEIDFromName(string name, bool isGroup)
        {
            if (isGroup)
                throw new InvalidOperationException(string.Format(
                    "The group '{0}' does not exist on '{1}'.", name, mServer));

            return GetSecurityMemberFromName(name).Seid;
        }

        public bool IsAdministrator(SEID seid)
        {
            return RepositoryServer.Get().GetCurrentUser().Equals(seid);
        }

        readonly string mServer;

        public SecurityMember[] GetGroupMembers(string groupName, bool solveGroupMembersRecursively)
        {
            throw new NotSupportedException("GetGroupMembers is not stood in");
        }

        public void CalculateAcl(ObjectInfo obj, out AclInfo aclInfo, out AclEntry[] calculatedPermissions, out bool bIsOwner)
        {
            throw new NotSupportedException("CalculateAcl is not stood in");
        }

        public SEID GetOwner(ObjectInfo obj)
        {
            throw new NotSupportedException("GetOwner is not stood in");
        }

        public IList<SecuredPathInfo> GetSecuredPaths(RepId repId, string path, string tag, long[] brIds)
        {
            throw new NotSupportedException("GetSecuredPaths is not stood in");
        }

        public void SetPermissions(ObjectInfo obj, SEID seid, Permissions granted, Permissions denied, Permissions overrideGranted, Permissions overrideDenied)
        {
            throw new NotSupportedException("SetPermissions is not stood in");
        }

        public void RemovePermissions(ObjectInfo obj, SEID seid)
        {
            throw new NotSupportedException("RemovePermissions is not stood in");
        }
    }
}
