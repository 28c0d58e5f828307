// Stand-in for the repository server's branch handler (Codice.CM.Server): answers from the in-process store.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class BranchHandler : IBranchHandler
    {
        public BranchHandler(string server)
        {
            mServer = server;
        }

        public BranchInfo GetMainBranch(RepId id)
        {
            return GetRepository(id).GetBranch(RepositoryData.MAIN_BRANCH);
        }

        public List<BranchInfo> GetBranchInfos(RepId id, List<long> branchIds)
        {
            RepositoryData repository = GetRepository(id);

            List<BranchInfo> result = new List<BranchInfo>();
            foreach (long branchId in branchIds)
                result.Add(repository.GetBranch(branchId));
            return result;
        }

        public bool CheckBranchExists(BranchInfo brInfo)
        {
            RepositoryData repository = GetRepository(brInfo.RepId);

            string fullBranchName = brInfo.Name.StartsWith("/") ?
                brInfo.Name :
                repository.GetBranch(brInfo.ParentBranch).Name + "/" + brInfo.Name;

            return repository.FindBranch(fullBranchName) != null;
        }

        public bool IsBranchEmpty(RepId id, long branchId)
        {
            return GetRepository(id).IsBranchEmpty(branchId);
        }

        public BranchInfo GetBranchInfo(RepId repId, Guid branchGuid)
        {
            return GetRepository(repId).GetBranch(branchGuid);
        }

        public BranchInfo GetBranchInfo(RepId repId, long branchId)
        {
            return GetRepository(repId).GetBranch(branchId);
        }

        RepositoryData GetRepository(RepId repId)
        {
            return RepositoryServer.Get().GetRepository(mServer, repId);
        }

        readonly string mServer;

        public void UpdateBranchHead(RepId id, long branchId, long changesetId)
        {
            // The head moves to another changeset of the branch.
            RepositoryData repository = GetRepository(id);
            BranchInfo branch = repository.GetBranch(branchId);

            if (repository.GetChangeset(changesetId).BranchId != branchId)
                throw new InvalidOperationException(string.Format(
                    "The changeset {0} is not on the branch '{1}'.", changesetId, branch.Name));

            branch.Changeset = changesetId;
        }
    }
}
