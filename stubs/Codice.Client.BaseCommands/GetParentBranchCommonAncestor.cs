// Stand-in for GetParentBranchCommonAncestor of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.Client.BaseCommands
{
    public static class GetParentBranchCommonAncestor
    {
        public static bool TryGet(RepositoryInfo repInfo, BranchInfo brInfo, IItemHandler itemHandler, IBranchHandler branchHandler, out long commonAncestorId)
        {
            Codice.CM.Server.RepositoryData repository =
                Codice.CM.Server.RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Name);
            BranchInfo branch = repository.GetBranch(brInfo.Id);
            commonAncestorId = -1;
            if (branch.ParentBranchId < 0)
                return false;

            commonAncestorId = Merge.FindMerge.FindAncestor(
                repository, repository.GetBranch(branch.ParentBranchId).Changeset, branch.Changeset);
            return true;
        }
    }
}
