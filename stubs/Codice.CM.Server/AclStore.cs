// Stand-in for the product's repository server (Codice.CM.Server): the ACLs and owners of the objects the security
// of the in-process store covers (each repository server, its repositories, their branches, labels, attributes and
// secured paths).
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class AclStore
    {
        public static AclStore Get()
        {
            return mInstance;
        }

        public List<AclEntry> GetEntries(string server, ObjectInfo obj)
        {
            lock (mLock)
            {
                List<AclEntry> result = new List<AclEntry>();
                foreach (AclEntry entry in GetAcl(server, obj))
                {
                    AclEntry copy = new AclEntry();
                    copy.Seid = entry.Seid;
                    copy.Perm = (Permission)entry.Perm.Clone();
                    result.Add(copy);
                }
                return result;
            }
        }

        public void SetPermissions(string server, ObjectInfo obj, SEID seid, Permission perm)
        {
            lock (mLock)
            {
                List<AclEntry> acl = GetAcl(server, obj);
                acl.RemoveAll(entry => entry.Seid.Equals(seid));

                AclEntry newEntry = new AclEntry();
                newEntry.Seid = seid;
                newEntry.Perm = perm;
                acl.Add(newEntry);
            }
        }

        public void RemovePermissions(string server, ObjectInfo obj, SEID seid)
        {
            lock (mLock)
            {
                GetAcl(server, obj).RemoveAll(entry => entry.Seid.Equals(seid));
            }
        }

        public SEID GetOwner(string server, ObjectInfo obj)
        {
            lock (mLock)
            {
                SEID result;
                if (mOwners.TryGetValue(GetKey(server, obj), out result))
                    return result;

                return obj.Owner ?? RepositoryServer.Get().GetCurrentUser();
            }
        }

        public void SetOwner(string server, ObjectInfo obj, SEID owner)
        {
            lock (mLock)
            {
                mOwners[GetKey(server, obj)] = owner;
                obj.Owner = owner;
            }
        }

        public SecuredPathInfo CreateSecuredPath(string server, RepId repId, string path, string tag, long[] brIds)
        {
            lock (mLock)
            {
                if (FindSecuredPaths(server, repId, path, tag, brIds).Count > 0)
                    throw new CmException("PATH_ALREADY_EXISTS", new object[] { path });

                SecuredPathInfo result = new SecuredPathInfo();
                result.Id = ++mLastId;
                result.GUID = Guid.NewGuid();
                result.RepId = repId;
                result.Path = path;
                result.Tag = tag ?? string.Empty;
                result.BrIds = brIds ?? new long[0];
                result.Owner = RepositoryServer.Get().GetCurrentUser();
                result.UtcTimeStamp = DateTime.UtcNow;

                GetSecuredPaths(server).Add(result);
                return result;
            }
        }

        public void UpdateSecuredPath(string server, SecuredPathInfo securedPath, long[] brIds)
        {
            lock (mLock)
            {
                SecuredPathInfo stored = GetSecuredPaths(server).Find(p => p.Id == securedPath.Id);
                if (stored == null)
                    throw new CmException("SECURED_PATH_NOT_FOUND", new object[] { securedPath.Path });

                stored.BrIds = brIds;
                securedPath.BrIds = brIds;
            }
        }

        public void DeleteSecuredPath(string server, SecuredPathInfo securedPath)
        {
            lock (mLock)
            {
                GetSecuredPaths(server).RemoveAll(p => p.Id == securedPath.Id);
                mAcls.Remove(GetKey(server, securedPath));
            }
        }

        public List<SecuredPathInfo> GetSecuredPaths(string server, RepId repId)
        {
            lock (mLock)
            {
                return GetSecuredPaths(server).FindAll(p => p.RepId.Equals(repId));
            }
        }

        // The secured paths with that path, tag and branches (all of them when brIds is null).
        public List<SecuredPathInfo> FindSecuredPaths(string server, RepId repId, string path, string tag, long[] brIds)
        {
            lock (mLock)
            {
                return GetSecuredPaths(server).FindAll(p =>
                    p.RepId.Equals(repId) && p.Path == path &&
                    p.Tag == (tag ?? string.Empty) &&
                    (brIds == null || new HashSet<long>(p.BrIds).SetEquals(brIds)));
            }
        }

        List<AclEntry> GetAcl(string server, ObjectInfo obj)
        {
            string key = GetKey(server, obj);

            List<AclEntry> result;
            if (!mAcls.TryGetValue(key, out result))
            {
                result = new List<AclEntry>();
                mAcls.Add(key, result);
            }
            return result;
        }

        List<SecuredPathInfo> GetSecuredPaths(string server)
        {
            string key = server.ToLowerInvariant();

            List<SecuredPathInfo> result;
            if (!mSecuredPaths.TryGetValue(key, out result))
            {
                result = new List<SecuredPathInfo>();
                mSecuredPaths.Add(key, result);
            }
            return result;
        }

        static string GetKey(string server, ObjectInfo obj)
        {
            if (obj is RepositoryServerInfo)
                return "repserver:" + server.ToLowerInvariant();

            if (obj is SecuredPathInfo)
                return "securedpath:" + server.ToLowerInvariant() + ":" + obj.Id;

            if (obj is RepositoryInfo)
                return "rep:" + server.ToLowerInvariant() + ":" + ((RepositoryInfo)obj).Id;

            if (obj is BranchInfo || obj is MarkerInfo || obj is AttributeInfo)
                return "object:" + server.ToLowerInvariant() + ":" + ((RepObjectInfo)obj).RepId + ":" + obj.Id;

            throw new NotSupportedException(string.Format(
                "the ACL of a {0} is not stood in", obj.GetType().Name));
        }

        long mLastId;

        readonly Dictionary<string, List<AclEntry>> mAcls = new Dictionary<string, List<AclEntry>>();
        readonly Dictionary<string, SEID> mOwners = new Dictionary<string, SEID>();
        readonly Dictionary<string, List<SecuredPathInfo>> mSecuredPaths =
            new Dictionary<string, List<SecuredPathInfo>>();
        readonly object mLock = new object();

        static readonly AclStore mInstance = new AclStore();
    }
}
