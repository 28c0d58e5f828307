/*
 * Wraps the client API calls the sync views need: fetching a replication sync status, fetching
 * repository info for a peer, and fetching branch details by GUID. Branch lookup first sends one
 * query with a GUID list. When the server rejects that form, it falls back to fetching each branch
 * through the branch handler. AdjustRepository rewrites localhost server names so the destination
 * is addressed by machine name.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Common.Serialization.Replication;
using Codice.CM.Interfaces;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public static class SyncLoaderOperations
    {
        public static ReplicationSyncStatus GetReplicationSyncStatus(
            RepositoryInfo sourceRepository,
            RepositoryInfo destinationRepository,
            BranchesFilter filter)
        {
            SerializedReplicationSyncStatus data =
                Plastic.API.GetReplicationSyncStatus(
                    sourceRepository, destinationRepository, filter);

            // A null API response is passed on as a null status; ClassifyBranches turns that into
            // empty lists.
            if (data == null)
                return null;

            return data.Data;
        }

        public static Dictionary<Guid, BranchInfo> GetBranches(
            RepositoryInfo repInfo, ICollection<Guid> brGuids)
        {
            try
            {
                return GetBranchesInBlock(repInfo, brGuids);
            }
            catch (CmException)
            {
                // CmException is rethrown unchanged. Other exceptions lead to the one-by-one
                // fallback only when their message contains the unsupported-list fragment;
                // otherwise they are rethrown.
                throw;
            }
            catch (Exception ex)
            {
                if (!IsUnsupportedGuidListError(ex))
                    throw;

                // Some versions of the server do not implement the 
                // "find branch where guid='list"
                return GetBranchesOneByOne(repInfo, brGuids);
            }
        }

        public static RepositoryInfo AdjustRepository(RepositoryInfo repInfo)
        {
            // The override is cleared first, so when no localhost is present, the same instance
            // comes back with no explicit resolved server.
            repInfo.SetExplicitResolvedServer(null);

            // The match is case-sensitive. Example: "localhost:8087" on a machine named HOST
            // becomes "HOST:8087" in a new RepositoryInfo, which also pins its resolved server to
            // that string.
            if (repInfo.Server.IndexOf("localhost") < 0)
                return repInfo;

            string serverWithoutLocalhost = repInfo.Server;
            serverWithoutLocalhost = serverWithoutLocalhost.Replace(
                "localhost", System.Environment.MachineName);

            RepositoryInfo result = new RepositoryInfo(
                repInfo.Id, repInfo.Name, serverWithoutLocalhost,
                repInfo.GUID, repInfo.Type, repInfo.Owner);

            result.SetExplicitResolvedServer(serverWithoutLocalhost);

            return result;
        }

        public static RepositoryInfo GetRepositoryInfoFromPeer(SyncPeer peer)
        {
            RepositoryInfo result = Plastic.API.GetRepositoryInfo(
                peer.Server, peer.Repository.Name);

            // Pins resolution to the peer's configured server string.
            result.SetExplicitResolvedServer(peer.Server);

            return result;
        }

        static Dictionary<Guid, BranchInfo> GetBranchesInBlock(
            RepositoryInfo repInfo, ICollection<Guid> brGuids)
        {
            QueryResult queryResult = Plastic.API.FindQuery(
                repInfo, GetBranchesQuery(brGuids));

            Dictionary<Guid, BranchInfo> result = new Dictionary<Guid, BranchInfo>();

            if (queryResult == null)
                return result;

            // Exactly one result set is expected. A null result or any other count gives an empty
            // map, so every GUID counts as not found.
            if (queryResult.Result == null || queryResult.Result.Length != 1)
                return result;

            // If a GUID appears twice, the last branch seen wins.
            foreach (BranchInfo branch in queryResult.Result[0])
                result[branch.GUID] = branch;

            return result;
        }

        static Dictionary<Guid, BranchInfo> GetBranchesOneByOne(
            RepositoryInfo repInfo, ICollection<Guid> brGuids)
        {
            Dictionary<Guid, BranchInfo> result = new Dictionary<Guid, BranchInfo>();

            IBranchHandler handler = CmConnection.Get().GetBranchHandler(repInfo.Server);

            foreach (Guid brGuid in brGuids)
            {
                BranchInfo brInfo = handler.GetBranchInfo(repInfo.Id, brGuid);

                // A null branch info is skipped, so that GUID is simply absent from the map.
                if (brInfo == null)
                    continue;

                result[brGuid] = brInfo;
            }
            return result;
        }

        /// <summary>
        /// Example: two GUIDs g1 and g2 give find branch where guid='list g1,g2'.
        /// </summary>
        static string GetBranchesQuery(ICollection<Guid> brGuids)
        {
            string[] guidsAsString = new string[brGuids.Count];
            int i = 0;
            foreach (Guid brGuid in brGuids)
                guidsAsString[i++] = brGuid.ToString();

            return string.Format(
                "find branch where guid='list {0}'",
                string.Join(",", guidsAsString));
        }

        static bool IsUnsupportedGuidListError(Exception ex)
        {
            return ex.Message.Contains(
                "(xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx)");
        }
    }
}
