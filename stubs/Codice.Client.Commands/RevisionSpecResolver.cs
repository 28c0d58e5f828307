// Stand-in for RevisionSpecResolver of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class RevisionSpecResolver
    {
        public RevisionInfo GetRemoteRevInfo(RepositorySpec localRepSpec, RepositorySpec remoteRepSpec, RevisionInfo localRevInfo)
        {
            throw new NotSupportedException("GetRemoteRevInfo is not stood in");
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
