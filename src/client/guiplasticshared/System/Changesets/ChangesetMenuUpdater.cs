/*
 * Works out which changeset context-menu operations to offer, as a flags value built from the
 * number of selected changesets, Gluon mode, whether the selected branch is the loaded one and
 * whether the workspace is temporary. Callers pass in the current state on each call, and nothing
 * is kept between calls.
 */
namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    public static class ChangesetMenuUpdater
    {
        public static ChangesetMenuOperations GetAvailableMenuOperations(
            int selectedChangesetsCount,
            bool isGluonMode,
            long selectedBranchId,
            long loadedBranchId,
            bool isTemporaryWorkspace)
        {
            ChangesetMenuOperations menuOperations = ChangesetMenuOperations.None;

            // One selection turns on the single-changeset actions. Counts other than one or two
            // leave the result at None, so selecting three changesets returns None.
            if (selectedChangesetsCount == 1)
            {
                menuOperations |= ChangesetMenuOperations.DiffChangeset;
                menuOperations |= ChangesetMenuOperations.DiffWithAnotherChangeset;
                menuOperations |= ChangesetMenuOperations.CreateBranch;
                menuOperations |= ChangesetMenuOperations.LabelChangeset;
                menuOperations |= ChangesetMenuOperations.NavigateToParent;
                menuOperations |= ChangesetMenuOperations.MoveChangeset;
                menuOperations |= ChangesetMenuOperations.DeleteChangeset;
                menuOperations |= ChangesetMenuOperations.BrowseRepositoryOnChangeset;
                menuOperations |= ChangesetMenuOperations.CreateCodeReview;

                if (!isTemporaryWorkspace)
                {
                    menuOperations |= ChangesetMenuOperations.SwitchToChangeset;
                }

                if (!isGluonMode)
                {
                    menuOperations |= ChangesetMenuOperations.MergeToChangeset;

                    // Merging into a changeset stays on offer in a temporary workspace, but
                    // merging from it and both kinds of cherrypick do not.
                    if (!isTemporaryWorkspace)
                    {
                        menuOperations |= ChangesetMenuOperations.MergeChangeset;
                        menuOperations |= ChangesetMenuOperations.CherrypickChangeset;
                        menuOperations |= ChangesetMenuOperations.SubtractiveCherrypick;
                    }
                }

                // Revert is offered only outside Gluon mode and only when the selected branch id
                // equals the loaded one, e.g. 5 and 5 adds it while 5 and 7 does not.
                if (!isGluonMode &&
                    selectedBranchId == loadedBranchId)
                    menuOperations |= ChangesetMenuOperations.RevertToChangeset;
            }

            // Two selections add only the actions that work on a pair: diffing them and the
            // interval cherrypicks.
            if (selectedChangesetsCount == 2)
            {
                menuOperations |= ChangesetMenuOperations.DiffSelectedChangesets;
                menuOperations |= ChangesetMenuOperations.SubtractiveIntervalCherrypick;
                menuOperations |= ChangesetMenuOperations.IntervalCherrypick;
            }

            return menuOperations;
        }
    }
}
