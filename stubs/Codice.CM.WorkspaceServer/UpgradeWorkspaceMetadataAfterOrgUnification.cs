// Stand-in for UpgradeWorkspaceMetadataAfterOrgUnification of the client core (Codice.CM.WorkspaceServer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class UpgradeWorkspaceMetadataAfterOrgUnification
    {
        public static void UpgradeIfNeeded(WorkspaceInfo wkInfo)
        {
            // The in-process cloud keeps each organization under one name, so the repository a workspace names
            // never changes; a folder that is no workspace is refused.
            WorkspaceStore.GetRepositorySpec(wkInfo);
        }
    }
}
