/*
 * Contract for a filters panel that takes a WorkspaceUIConfiguration, user, branch and reviewer
 * lists with the current user and working branch, loads configuration, and toggles
 * reviewers-status filter visibility.
 */
using System.Collections.Generic;

using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.Filters
{
    public interface IFiltersPanel
    {
        void SetWorkspaceUIConfiguration(WorkspaceUIConfiguration config);
        void SetData(
            List<UserFilterModel> users,
            UserFilterModel currentUser,
            List<BranchFilterModel> branches,
            BranchFilterModel workingBranch,
            List<UserFilterModel> reviewers);
        void LoadConfiguration();
        void SetReviewersStatusFilterVisibility(bool isVisible);
    }
}
