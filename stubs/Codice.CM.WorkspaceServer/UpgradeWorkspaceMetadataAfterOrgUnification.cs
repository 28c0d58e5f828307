// Stand-in for UpgradeWorkspaceMetadataAfterOrgUnification of the client core (Codice.CM.WorkspaceServer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class UpgradeWorkspaceMetadataAfterOrgUnification
    {
        public static void UpgradeIfNeeded(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("UpgradeIfNeeded is not stood in");
        }
    }
}
