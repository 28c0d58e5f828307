/*
 * Finds the workspace bound to a given repository spec, preferring the most recently used one when
 * several match.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;
using System;


namespace PlasticGui.WorkspaceWindow.Home.Workspaces
{
    public static class GetWorkspaceMatching
    {
        public static WorkspaceInfo RepSpec(
            List<WorkspaceGuiEntry> allWorkspaces,
            RepositorySpec repSpec)
        {
            List<WorkspaceInfo> recentWorkspaces =
                Topbar.RecentWorkspacesStorage.ReadWorkspacesFromFile(
                    allWorkspaces.Select(w => w.Info).ToList());

            // Workspaces in the recent list come first, in that list's order. The rest get
            // int.MaxValue and keep their original relative order, because OrderBy is stable. For
            // example, recent [W2, W1] and all [W1, W2, W3] are tried as W2, W1, W3.
            IEnumerable<WorkspaceGuiEntry> workspacesByRecent = allWorkspaces.OrderBy(w =>
            {
                int recentIndex = recentWorkspaces.IndexOf(w.Info);
                return recentIndex >= 0 ? recentIndex : int.MaxValue;
            });

            foreach (WorkspaceGuiEntry workspace in workspacesByRecent)
            {
                if (repSpec.Equals(workspace.RepSpec))
                    return workspace.Info;
            }
            return null;
        }
    }
}
