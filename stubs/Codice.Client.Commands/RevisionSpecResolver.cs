// Stand-in for RevisionSpecResolver of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class RevisionSpecResolver
    {
        public RevisionInfo GetRemoteRevInfo(RepositorySpec localRepSpec, RepositorySpec remoteRepSpec, RevisionInfo localRevInfo)
        {
            // The revision at the same path in the remote repository's copy (same GUID) of its changeset.
            Codice.CM.Server.RepositoryData local = Codice.CM.Server.RepositoryServer.Get().GetRepository(
                localRepSpec.Server, localRepSpec.Name);
            Codice.CM.Server.RepositoryData remote = Codice.CM.Server.RepositoryServer.Get().GetRepository(
                remoteRepSpec.Server, remoteRepSpec.Name);

            ChangesetInfo remoteChangeset = remote.GetChangeset(local.GetChangeset(localRevInfo.Changeset).GUID);
            if (remoteChangeset == null)
                return null;

            foreach (System.Collections.Generic.KeyValuePair<string, RevisionInfo> item in
                local.GetTree(localRevInfo.Changeset).GetRevisionsByPath())
            {
                if (item.Value.ItemId == localRevInfo.ItemId)
                    return remote.GetTree(remoteChangeset.ChangesetId).GetRevision(item.Key);
            }

            return null;
        }

        public static string GetRevSpecBasedOnId(RepositorySpec repSpec, long revId)
        {
            return string.Format("revid:{0}@rep:{1}@repserver:{2}", revId, repSpec.Name, repSpec.Server);
        }

        public string GetRevisionSpec(RevisionInfo revToGet)
        {
            return string.Format("rev:revid:{0}", revToGet.Id);
        }
    }
}
