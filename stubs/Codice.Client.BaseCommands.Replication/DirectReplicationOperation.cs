// Stand-in for the client core's replication (Codice.Client.BaseCommands.Replication): copies the
// changesets of a branch that the destination repository of the in-process store lacks.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Server;
using Codice.Client.Common.Connection;

namespace Codice.Client.BaseCommands.Replication
{
    /// <summary>
    /// Run finds the source branch by GUID, then name, imports every changeset of it the
    /// destination lacks by GUID, and logs their new ids; a cancel returns before logging.
    /// </summary>
    public class DirectReplicationOperation : ReplicationOperation
    {
        public DirectReplicationOperation(object translationTable)
        {
        }

        public void Run(
            RepositoryInfo srcRepInfo, BranchInfo branchInfo, RepositoryInfo dstRepInfo,
            Credentials creds, FetchOptions fetchOptions,
            EnumReplicationSEIDTranslationMode translationMode, object translationTable, bool isPull)
        {
            RepositoryData src = RepositoryServer.Get().GetRepository(srcRepInfo.Server, srcRepInfo.Name);
            RepositoryData dst = RepositoryServer.Get().GetRepository(dstRepInfo.Server, dstRepInfo.Name);

            mStatus.Status = EnumReplicationStatus.Running;
            BranchInfo branch = src.GetBranch(branchInfo.GUID) ?? src.GetBranch(branchInfo.Name);
            List<long> imported = new List<long>();

            foreach (ChangesetInfo changeset in src.GetBranchChangesets(branch.Id))
            {
                if (mStatus.Status == EnumReplicationStatus.Cancelled)
                    return;

                if (dst.GetChangeset(changeset.GUID) != null)
                    continue;

                dst.ImportChangeset(src, branch, changeset);
                imported.Add(dst.GetChangeset(changeset.GUID).Id);
            }

            BranchInfo replicated = dst.GetBranch(branch.GUID) ?? dst.FindBranch(branch.Name);
            if (replicated != null)
                dst.AddReplicationLog(replicated.Id, src.Info, imported);

            mStatus.Progress = 100;
            mStatus.Status = EnumReplicationStatus.Finished;
        }
    }
}
