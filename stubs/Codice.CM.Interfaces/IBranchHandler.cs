// Stand-in for IBranchHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IBranchHandler
    {
        BranchInfo GetMainBranch(RepId id);

        List<BranchInfo> GetBranchInfos(RepId id, List<long> branchIds);

        bool CheckBranchExists(BranchInfo brInfo);

        bool IsBranchEmpty(RepId id, long branchId);

        void UpdateBranchHead(RepId id, long branchId, long changesetId);

        BranchInfo GetBranchInfo(RepId repId, long branchId);

        BranchInfo GetBranchInfo(RepId repId, Guid branchGuid);
    }
}
