// Stand-in for the repository server's replication handler (Codice.CM.Server): compares two
// repositories of the in-process store branch by branch (changesets are told apart by GUID).
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Serialization.Replication;
using Codice.CM.Interfaces;
using Codice.Client.Common.Connection;

namespace Codice.CM.Server
{
    public class ReplicationHandler : IReplicationHandler
    {
        public ReplicationHandler(string server)
        {
            mServer = server;
        }

        public IList GetReplicationSourcesForObjects(RepId repId, List<long> ids)
        {
            RepositoryData repository = RepositoryServer.Get().GetRepository(mServer, repId);
            ArrayList result = new ArrayList();

            foreach (long id in ids)
            {
                ReplicationSourceInfo source = repository.GetReplicationSource(id);
                if (source != null)
                    result.Add(source);
            }

            return result;
        }

        /// <summary>
        /// The credentials are not used and both repositories are read from the in-process store,
        /// whereas the product's handler has to reach the servers of both repositories.
        /// </summary>
        public SerializedReplicationSyncStatus GetReplicationSyncStatus(
            RepositoryInfo sourceRepository, RepositoryInfo destinationRepository,
            Credentials creds, BranchesFilter filter)
        {
            RepositoryData src = RepositoryServer.Get().GetRepository(sourceRepository.Server, sourceRepository.Name);
            RepositoryData dst = RepositoryServer.Get().GetRepository(destinationRepository.Server, destinationRepository.Name);

            Dictionary<string, PendingBranch> byName = new Dictionary<string, PendingBranch>();
            AddChangesets(src, dst, byName, true, filter);
            AddChangesets(dst, src, byName, false, filter);

            SerializedReplicationSyncStatus result = new SerializedReplicationSyncStatus();
            result.Data = new ReplicationSyncStatus();
            result.Data.Branches.AddRange(byName.Values);
            return result;
        }

        public Guid GetObjectGuid(RepId id, long objectId)
        {
            return RepositoryServer.Get().GetRepository(mServer, id).FindObject(objectId).GUID;
        }

        static void AddChangesets(
            RepositoryData from, RepositoryData to, Dictionary<string, PendingBranch> byName,
            bool outgoing, BranchesFilter filter)
        {
            foreach (BranchInfo branch in from.GetObjects("branch"))
            {
                if (filter != null && filter.ExcludedBranches.Contains(branch.GUID))
                    continue;

                foreach (ChangesetInfo changeset in from.GetBranchChangesets(branch.Id))
                {
                    if (to.GetChangeset(changeset.GUID) != null)
                        continue;

                    PendingBranch pending;
                    if (!byName.TryGetValue(branch.Name, out pending))
                    {
                        pending = new PendingBranch();
                        pending.Branch = branch;
                        byName.Add(branch.Name, pending);
                    }

                    (outgoing ? pending.OutgoingChangesets : pending.IncommingChangesets).Add(changeset);
                }
            }
        }

        readonly string mServer;
    }
}
