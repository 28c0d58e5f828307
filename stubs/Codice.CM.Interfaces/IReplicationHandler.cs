// Stand-in for IReplicationHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Serialization.Replication;
using Codice.Client.Common.Connection;

namespace Codice.CM.Interfaces
{
    public interface IReplicationHandler
    {
        IList GetReplicationSourcesForObjects(RepId repId, List<long> ids);

        SerializedReplicationSyncStatus GetReplicationSyncStatus(RepositoryInfo sourceRepository, RepositoryInfo destinationRepository, Credentials creds, BranchesFilter filter);

        Guid GetObjectGuid(RepId id, long objectId);
    }
}
