// Stand-in for the repository server's security handler (Codice.CM.Server): the users of the in-process store (the
// user of the process, who owns it, and on an org@cloud server the organization's users of cloud.conf) and the ACLs
// of its objects.
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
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
            foreach (SEID user in RepositoryServer.Get().GetUsers(mServer))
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
            // Always empty here, whatever the filter, unlike the real server, which lists its
            // groups.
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
            // The store keeps no groups.
            throw new InvalidOperationException(string.Format(
                "The group '{0}' does not exist on '{1}'.", groupName, mServer));
        }

        // A repository and a secured path inherit the ACL of their repository server, a branch, label or attribute
        // the ACL of its repository; the calculated permissions of a user or group are its own ones plus the
        // inherited ones it does not override.
        public void CalculateAcl(ObjectInfo obj, out AclInfo aclInfo, out AclEntry[] calculatedPermissions, out bool bIsOwner)
        {
            aclInfo = BuildAclInfo(obj);

            List<AclEntry> result = new List<AclEntry>();
            foreach (KeyValuePair<SEID, Permission> seidPerm in Calculate(aclInfo))
            {
                AclEntry entry = new AclEntry();
                entry.Seid = seidPerm.Key;
                entry.Perm = seidPerm.Value;
                result.Add(entry);
            }

            calculatedPermissions = result.ToArray();
            bIsOwner = GetOwner(obj).Equals(RepositoryServer.Get().GetCurrentUser());
        }

        public SEID GetOwner(ObjectInfo obj)
        {
            return AclStore.Get().GetOwner(mServer, obj);
        }

        public IList<SecuredPathInfo> GetSecuredPaths(RepId repId, string path, string tag, long[] brIds)
        {
            return AclStore.Get().FindSecuredPaths(mServer, repId, path, tag, brIds);
        }

        public void SetPermissions(ObjectInfo obj, SEID seid, Permissions granted, Permissions denied, Permissions overrideGranted, Permissions overrideDenied)
        {
            Permission perm = new Permission();
            perm.Granted = granted;
            perm.Denied = denied;
            perm.OverrideGranted = overrideGranted;
            perm.OverrideDenied = overrideDenied;

            AclStore.Get().SetPermissions(mServer, obj, seid, perm);
        }

        public void RemovePermissions(ObjectInfo obj, SEID seid)
        {
            AclStore.Get().RemovePermissions(mServer, obj, seid);
        }

        AclInfo BuildAclInfo(ObjectInfo obj)
        {
            AclInfo result = new AclInfo();
            result.CreatorObject = obj;
            result.Entries = AclStore.Get().GetEntries(mServer, obj).ToArray();

            ObjectInfo parent = GetAclParent(obj);
            result.Inheritance = parent == null ? new AclInfo[0] : new AclInfo[] { BuildAclInfo(parent) };
            return result;
        }

        ObjectInfo GetAclParent(ObjectInfo obj)
        {
            if (obj is RepositoryInfo || obj is SecuredPathInfo)
                return new RepositoryServerInfo(mServer);

            if (obj is RepObjectInfo)
                return RepositoryServer.Get().GetRepository(mServer, ((RepObjectInfo)obj).RepId).Info;

            return null;
        }

        static Dictionary<SEID, Permission> Calculate(AclInfo aclInfo)
        {
            Dictionary<SEID, Permission> calculated = aclInfo.Inheritance.Length == 0 ?
                new Dictionary<SEID, Permission>() : Calculate(aclInfo.Inheritance[0]);

            foreach (AclEntry entry in aclInfo.Entries)
            {
                Permission perm;
                if (!calculated.TryGetValue(entry.Seid, out perm))
                    perm = new Permission();

                perm.Granted = (perm.Granted & ~entry.Perm.OverrideDenied) | entry.Perm.Granted;
                perm.Denied = (perm.Denied & ~entry.Perm.OverrideGranted) | entry.Perm.Denied;
                perm.OverrideGranted = entry.Perm.OverrideGranted;
                perm.OverrideDenied = entry.Perm.OverrideDenied;
                calculated[entry.Seid] = perm;
            }

            return calculated;
        }
    }
}
