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

        public string GetRevisionSpec(RevisionInfo revToGet)
        {
            return string.Format("rev:revid:{0}", revToGet.Id);
        }
    }
}
