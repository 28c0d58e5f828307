// Stand-in for DirectReplicationOperation of the client core (Codice.Client.BaseCommands.Replication), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common.Connection;

namespace Codice.Client.BaseCommands.Replication
{
    public class DirectReplicationOperation
    {
        public void Run(RepositoryInfo arg0, BranchInfo branchInfo, RepositoryInfo arg2, Credentials creds, FetchOptions fetchOptions, object validateAndTranslateGuids, object arg6, bool arg7)
        {
            throw new NotSupportedException("Run is not stood in");
        }
    }
}
