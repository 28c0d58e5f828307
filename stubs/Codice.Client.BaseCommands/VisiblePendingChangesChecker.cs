// Stand-in for VisiblePendingChangesChecker of the client core (Codice.Client.BaseCommands): whether a workspace has
// pending changes of the kinds the pending changes view shows.
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands
{
    public static class VisiblePendingChangesChecker
    {
        public static bool HasPendingChanges(
            WorkspaceInfo wkInfo, bool bShowChanged, bool bShowDeleted, bool bShowMoved, bool bShowHiddenChanged)
        {
            WorkspaceStatusOptions options = WorkspaceStatusOptions.None;

            if (bShowChanged)
                options |= WorkspaceStatusOptions.FindChanged;

            if (bShowDeleted)
                options |= WorkspaceStatusOptions.FindLocallyDeleted;

            if (bShowMoved)
                options |= WorkspaceStatusOptions.CalculateLocalMoves;

            return WorkspaceContent.GetChanges(wkInfo, options).Count > 0;
        }
    }
}
