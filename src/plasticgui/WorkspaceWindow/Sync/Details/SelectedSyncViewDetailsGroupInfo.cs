/*
 * Gathers, for a selection in the sync view details tree, how many nodes are selected and which
 * kinds of node appear among them. Each Is...Selection method is true only when its own kind is
 * present and every other kind flag is clear. IsPendingBranchSelection accepts outgoing branches,
 * incoming branches or both. SelectedCount and IsAllSelectedReplicationTargetsLoaded play no part
 * in these checks.
 */
namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class SelectedSyncViewDetailsGroupInfo
    {
        public int SelectedCount;

        public bool IsAnyReplicationSourceSelected;
        public bool IsAnyReplicationTargetSelected;
        /// <summary>
        /// A selected status node rules out every typed selection checked below.
        /// </summary>
        public bool IsAnyStatusSelected;
        public bool IsAnyOutgoingCategorySelected;
        public bool IsAnyOutgoingBranchSelected;
        public bool IsAnyIncomingCategorySelected;
        public bool IsAnyIncomingBranchSelected;
        public bool IsAnyExcludedBranchCategorySelected;
        public bool IsAnyExcludedBranchSelected;

        /// <summary>
        /// Starts true in the constructor, and nothing in this class sets it false.
        /// </summary>
        public bool IsAllSelectedReplicationTargetsLoaded;

        public bool IsReplicationTargetSelection()
        {
            // Several targets may be selected; the check needs at least one target and nothing
            // else.
            return !IsAnyReplicationSourceSelected &&
                IsAnyReplicationTargetSelected &&
                !IsAnyStatusSelected &&
                !IsAnyOutgoingCategorySelected &&
                !IsAnyIncomingCategorySelected &&
                !IsAnyOutgoingBranchSelected &&
                !IsAnyIncomingBranchSelected &&
                !IsAnyExcludedBranchCategorySelected &&
                !IsAnyExcludedBranchSelected;
        }

        public bool IsOutgoingBranchSelection()
        {
            // Selecting one outgoing and one incoming branch makes this false but makes
            // IsPendingBranchSelection true.
            return !IsAnyReplicationSourceSelected &&
                !IsAnyReplicationTargetSelected &&
                !IsAnyStatusSelected &&
                !IsAnyOutgoingCategorySelected &&
                !IsAnyIncomingCategorySelected &&
                IsAnyOutgoingBranchSelected &&
                !IsAnyIncomingBranchSelected &&
                !IsAnyExcludedBranchCategorySelected &&
                !IsAnyExcludedBranchSelected;
        }

        public bool IsIncomingBranchSelection()
        {
            return !IsAnyReplicationSourceSelected &&
                !IsAnyReplicationTargetSelected &&
                !IsAnyStatusSelected &&
                !IsAnyOutgoingCategorySelected &&
                !IsAnyIncomingCategorySelected &&
                !IsAnyOutgoingBranchSelected &&
                IsAnyIncomingBranchSelected &&
                !IsAnyExcludedBranchCategorySelected &&
                !IsAnyExcludedBranchSelected;
        }

        public bool IsPendingBranchSelection()
        {
            return !IsAnyReplicationSourceSelected &&
                !IsAnyReplicationTargetSelected &&
                !IsAnyStatusSelected &&
                !IsAnyOutgoingCategorySelected &&
                !IsAnyIncomingCategorySelected &&
                (IsAnyOutgoingBranchSelected || IsAnyIncomingBranchSelected) &&
                !IsAnyExcludedBranchCategorySelected &&
                !IsAnyExcludedBranchSelected;
        }

        /// <summary>
        /// An excluded branch category node in the selection makes this false, even when excluded
        /// branches are selected too.
        /// </summary>
        public bool IsExcludedBranchSelection()
        {
            return !IsAnyReplicationSourceSelected &&
                !IsAnyReplicationTargetSelected &&
                !IsAnyStatusSelected &&
                !IsAnyOutgoingCategorySelected &&
                !IsAnyIncomingCategorySelected &&
                !IsAnyOutgoingBranchSelected &&
                !IsAnyIncomingBranchSelected &&
                !IsAnyExcludedBranchCategorySelected &&
                IsAnyExcludedBranchSelected;
        }

        public SelectedSyncViewDetailsGroupInfo()
        {
            IsAllSelectedReplicationTargetsLoaded = true;
        }
    }
}
