/*
 * Contract with two launch calls, one for a branch and one for a changeset, each given the
 * repository spec and an IRefreshView.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Annotate
{
    public interface IAnnotateDiffLauncher
    {
        void LaunchBranchDiffs(RepositorySpec repSpec, BranchInfo branchInfo, IRefreshView refreshView);

        void LaunchChangesetDiffs(RepositorySpec repSpec, ChangesetInfo changesetInfo, IRefreshView refreshView);
    }
}
