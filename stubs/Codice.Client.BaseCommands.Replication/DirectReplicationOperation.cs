// Stand-in for DirectReplicationOperation of the client core (Codice.Client.BaseCommands.Replication), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.Client.Common.Connection;

namespace Codice.Client.BaseCommands.Replication
{
    public class DirectReplicationOperation
    {
        public void Run(RepositoryInfo srcRepInfo, BranchInfo branchInfo, RepositoryInfo dstRepInfo, Credentials creds, FetchOptions fetchOptions, EnumReplicationSEIDTranslationMode translationMode, object translationTable, bool bIsPull)
        {
            throw new NotSupportedException("Run is not stood in");
        }
    }
}
