/*
 * Allows showing a selection in the branch explorer only when exactly one object is selected and
 * its repository equals the working repository.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public static class ShowInBranchExplorerMenuUpdater
    {
        public static bool CanShowInBranchExplorer(
            int selectedObjectsCount,
            RepositorySpec selectedRepSpec,
            RepositorySpec workingRepSpec)
        {
            return selectedObjectsCount == 1
                && selectedRepSpec != null
                && selectedRepSpec.Equals(workingRepSpec);
        }
    }
}
