/*
 * Keeps an in-memory, most-recent-first list of workspaces, seeded from the stored order and
 * written back through RecentWorkspacesStorage. Add moves a workspace to the front and remembers
 * it as the current one. AsList hides that current workspace while Save includes it, and both are
 * capped at the maximum entry count.
 */
using Codice.CM.Common;

using System.Collections.Generic;
using System.Linq;

namespace PlasticGui.WorkspaceWindow.Topbar
{
    public class RecentWorkspacesList
    {
        public RecentWorkspacesList(int maxEntries, List<WorkspaceInfo> availableWorkspaces)
        {
            mMaxEntries = maxEntries;
            mRecentWorkspaces = GetRecentWorkspaces(availableWorkspaces);
        }

        public void RenameWorkspace(System.Guid id, string newName)
        {
            foreach (WorkspaceInfo wkRecent in mRecentWorkspaces)
            {
                if (wkRecent.Id == id)
                    wkRecent.Name = newName;
            }
        }

        public void Save()
        {
            RecentWorkspacesStorage.WriteWorkspacesToFile(mRecentWorkspaces.Take(mMaxEntries).ToList());
        }

        public List<WorkspaceInfo> AsList()
        {
            // Example with max 3, list [A, B, C, D] and A added last: AsList gives [B, C, D] while
            // Save writes [A, B, C].
            return mRecentWorkspaces.Where(
                wk => { return mLastWk == null || wk.Id != mLastWk.Id; }).
                Take(mMaxEntries).ToList();
        }

        public void Add(WorkspaceInfo workspace)
        {
            mLastWk = workspace;
            mRecentWorkspaces.Remove(workspace);
            mRecentWorkspaces.Insert(0, workspace);
        }

        public void DeleteWorkspace(WorkspaceInfo workspace)
        {
            mRecentWorkspaces.Remove(workspace);
        }

        static List<WorkspaceInfo> GetRecentWorkspaces(List<WorkspaceInfo> availableWorkspaces)
        {
            List<WorkspaceInfo> result = RecentWorkspacesStorage.ReadWorkspacesFromFile(
                availableWorkspaces);

            // With nothing stored, the caller's list object itself becomes the recent list rather
            // than a copy, so later Add, Remove and DeleteWorkspace calls change it too.
            if (result.Count == 0)
                result = availableWorkspaces;

            return result;
        }

        readonly int mMaxEntries;

        WorkspaceInfo mLastWk;
        List<WorkspaceInfo> mRecentWorkspaces;
    }
}
