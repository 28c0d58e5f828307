// Stand-in for IOperationsHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

namespace Codice.CM.Interfaces
{
    public interface IOperationsHandler
    {
        bool IsIncomingChangesInProgress(WorkspaceInfo wkInfo);

        void UpdateCheckoutBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo);

        IDictionary<MountPoint, IList<PendingMergeLink>> GetAllPendingMergeLinks(WorkspaceInfo wkInfo);

        IDictionary<MountPoint, PendingMergeLink> GetInProgressMergeLinks(WorkspaceInfo wkInfo);
    }
}
