// Stand-in for the product's repository server (Codice.CM.Server): one in-process store of the
// repositories of every server name, with their branches, changesets (and trees) and labels, and the users.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Server
{
    public class RepositoryServer
    {
        public static RepositoryServer Get()
        {
            return mInstance;
        }

        public SEID GetCurrentUser()
        {
            return new SEID(GetUserName());
        }

        // The user of the process; on an org@cloud server also the users of the organization (cloud.conf).
        public SEID[] GetUsers(string server)
        {
            List<SEID> result = new List<SEID> { GetCurrentUser() };
            foreach (CloudSettings.User user in CloudSettings.Load().Users)
            {
                SEID seid = new SEID(user.Email);
                if (CloudServer.IsCloudServer(server) && !result.Contains(seid) && user.Organizations.Exists(
                        organization => string.Equals(organization, server, StringComparison.OrdinalIgnoreCase)))
                    result.Add(seid);
            }
            return result.ToArray();
        }

        public string GetUserName(SEID seid)
        {
            return seid == null ? string.Empty : seid.Data;
        }

        public RepositoryInfo CreateRepository(string server, string name)
        {
            lock (mLock)
            {
                if (FindRepository(server, name) != null)
                    throw new InvalidOperationException(string.Format(
                        "The repository '{0}' already exists on '{1}'.", name, server));

                RepositoryData repository = new RepositoryData(new RepositoryInfo(
                    new RepId(++mLastRepId), name, server, Guid.NewGuid(),
                    RepositoryType.Rep, GetCurrentUser()), GetUserName());

                GetRepositories(server).Add(repository);
                return repository.Info;
            }
        }

        public RepositoryInfo[] GetRepositoryList(string server)
        {
            lock (mLock)
            {
                List<RepositoryInfo> result = new List<RepositoryInfo>();
                foreach (RepositoryData repository in GetRepositories(server))
                    result.Add(repository.Info);
                return result.ToArray();
            }
        }

        public RepositoryData FindRepository(string server, string name)
        {
            lock (mLock)
            {
                foreach (RepositoryData repository in GetRepositories(server))
                {
                    if (!repository.Info.Deleted && repository.Info.Name == name)
                        return repository;
                }
                return null;
            }
        }

        public RepositoryData GetRepository(string server, string name)
        {
            RepositoryData result = FindRepository(server, name);

            if (result == null)
                throw new InvalidOperationException(string.Format(
                    "The repository '{0}' does not exist on '{1}'.", name, server));

            return result;
        }

        public RepositoryData GetRepository(string server, RepId repId)
        {
            lock (mLock)
            {
                foreach (RepositoryData repository in GetRepositories(server))
                {
                    if (repository.Info.Id.Equals(repId))
                        return repository;
                }
            }

            throw new InvalidOperationException(string.Format(
                "The repository {0} does not exist on '{1}'.", repId, server));
        }

        public RepositoryInfo RenameRepository(RepositoryInfo repInfo, string newName)
        {
            lock (mLock)
            {
                if (FindRepository(repInfo.Server, newName) != null)
                    throw new InvalidOperationException(string.Format(
                        "The repository '{0}' already exists on '{1}'.", newName, repInfo.Server));

                RepositoryData repository = GetRepository(repInfo.Server, repInfo.Id);
                repository.Info.Name = newName;
                return repository.Info;
            }
        }

        public void RemoveRepository(RepositoryInfo repInfo)
        {
            lock (mLock)
            {
                GetRepository(repInfo.Server, repInfo.Id).Info.Deleted = true;
            }
        }

        public void UndeleteRepository(string server, RepId repId, string name)
        {
            lock (mLock)
            {
                if (FindRepository(server, name) != null)
                    throw new InvalidOperationException(string.Format(
                        "The repository '{0}' already exists on '{1}'.", name, server));

                RepositoryData repository = GetRepository(server, repId);
                repository.Info.Name = name;
                repository.Info.Deleted = false;
            }
        }

        List<RepositoryData> GetRepositories(string server)
        {
            string key = server.ToLowerInvariant();

            List<RepositoryData> result;
            if (!mRepositoriesByServer.TryGetValue(key, out result))
            {
                result = new List<RepositoryData>();
                mRepositoriesByServer.Add(key, result);
            }
            return result;
        }

        static string GetUserName()
        {
            return Environment.UserName;
        }

        int mLastRepId;

        readonly Dictionary<string, List<RepositoryData>> mRepositoriesByServer =
            new Dictionary<string, List<RepositoryData>>();
        readonly object mLock = new object();

        static readonly RepositoryServer mInstance = new RepositoryServer();
    }
}
