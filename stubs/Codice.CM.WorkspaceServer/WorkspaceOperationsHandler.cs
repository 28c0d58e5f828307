// Stand-in for the workspace server's operations handler (Codice.CM.WorkspaceServer): the merges pending in a
// workspace (PendingMergeLinks) and the one left in progress; no incoming-changes merge is ever left in progress.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Interfaces;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceOperationsHandler : IOperationsHandler
    {
        public bool IsIncomingChangesInProgress(WorkspaceInfo wkInfo)
        {
            return false;
        }

        public void UpdateCheckoutBranch(WorkspaceInfo wkInfo, BranchInfo branchInfo)
        {
            WorkspaceStore.SetBranchName(wkInfo, branchInfo.Name);
        }

        public IDictionary<MountPoint, IList<PendingMergeLink>> GetAllPendingMergeLinks(WorkspaceInfo wkInfo)
        {
            Dictionary<MountPoint, IList<PendingMergeLink>> result = new Dictionary<MountPoint, IList<PendingMergeLink>>();
            List<PendingMergeLink> links = DataStore.Merge.PendingMergeLinks.Get(wkInfo);

            if (links.Count > 0)
                result.Add(MountPointWithPath.BuildWorkspaceRootMountPoint(
                    WorkspaceStore.GetRepositorySpec(wkInfo)).Mount, links);

            return result;
        }

        public IDictionary<MountPoint, PendingMergeLink> GetInProgressMergeLinks(WorkspaceInfo wkInfo)
        {
            Dictionary<MountPoint, PendingMergeLink> result = new Dictionary<MountPoint, PendingMergeLink>();
            PendingMergeLink link = DataStore.Merge.PendingMergeLinks.GetInProgress(wkInfo);

            if (link != null)
                result.Add(new MountPoint(new MountPointId { IsWorkspaceRoot = true },
                    WorkspaceStore.GetRepositorySpec(wkInfo)), link);

            return result;
        }
    }
}
