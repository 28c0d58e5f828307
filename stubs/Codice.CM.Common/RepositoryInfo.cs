// Stand-in for RepositoryInfo of the client core (Codice.CM.Common): a repository as its server lists it.
using System;

namespace Codice.CM.Common
{
    public class RepositoryInfo : ObjectInfo
    {
        public new RepId Id;
        public string Name;
        public string Server
        {
            get { return mExplicitResolvedServer ?? mServer; }
            set { mServer = value; }
        }
        public Guid GUID;
        public RepositoryType Type;
        public bool Deleted;

        public RepositoryInfo(RepId id, string name, string server, Guid guid, RepositoryType type)
            : this(id, name, server, guid, type, null)
        {
        }

        public RepositoryInfo(RepId id, string name, string server, Guid guid, RepositoryType type, SEID owner)
        {
            Id = id;
            Name = name;
            Server = server;
            GUID = guid;
            Type = type;
            Owner = owner;
        }

        // The server the repository is reached at, when it is not the one it was listed by.
        public void SetExplicitResolvedServer(string server)
        {
            mExplicitResolvedServer = server;
        }

        public RepositorySpec GetRepSpec()
        {
            return RepositorySpec.BuildFromNameAndResolvedServer(Name, Server);
        }

        public override string ToString()
        {
            return GetRepSpec().ToString();
        }

        public static bool IsDeleted(RepositoryInfo repository)
        {
            return repository.Deleted;
        }

        string mServer;
        string mExplicitResolvedServer;
        public static string GetDeletedRepoCleanName(RepositoryInfo repository)
        {
            return repository.Name;
        }

        public static string GetRepoCleanNameIfDeleted(RepositoryInfo repository)
        {
            return IsDeleted(repository) ? GetDeletedRepoCleanName(repository) : repository.Name;
        }
    }
}
